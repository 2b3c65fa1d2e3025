/*
 * Reads 2D barcode print data for one work-order batch through a D_WeighingRecord, logging any
 * failure and returning an empty table instead.
 */
using FormSystem.DAL;
using System;
using System.Data;

namespace FormSystem.BLL
{
    public class B_WeighingRecord
    {
        /// <summary>
        /// The field initializer runs before either constructor body, so the second constructor
        /// builds one D_WeighingRecord here and then replaces it with one built from the formatted
        /// connection string.
        /// </summary>
        D_WeighingRecord d_WeighingRecord = new D_WeighingRecord();

        public B_WeighingRecord() { }

        /// <summary>On the database of connstring (a format string) filled with DBIP, as the DB helper's settings are.</summary>
        public B_WeighingRecord(string connstring, string DBIP) { d_WeighingRecord = new D_WeighingRecord(string.Format(connstring, DBIP, 15)); }

        public DataTable GetPrint2DBarcode(string WorkOrderNo, int Batch)
        {
            try
            {
                return d_WeighingRecord.GetPrint2DBarcode( WorkOrderNo , Batch );
            }
            catch (Exception ex)
            {
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.ADMIN_OPERATION);
                return new DataTable();
            }
        }


        
    }
}
