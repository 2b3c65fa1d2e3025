using FormSystem.DAL;
using System;
using System.Data;

namespace FormSystem.BLL
{
    public class B_WeighingRecord
    {
        /// <summary>
        /// One data-layer instance is created per object and reused.
        /// </summary>
        D_WeighingRecord d_WeighingRecord = new D_WeighingRecord();

        public DataTable GetPrint2DBarcode(string WorkOrderNo, int Batch)
        {
            try
            {
                // On failure the error is logged and an empty table is returned, the same as
                // "nothing to print".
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
