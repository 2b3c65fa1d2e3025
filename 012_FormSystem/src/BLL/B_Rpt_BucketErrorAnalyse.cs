/*
 * Supports the bucket error analysis report with a tank picker list built in memory from the
 * machine count and with weight records for a time range and tank, read through a
 * D_Rpt_BucketErrorAnalyse kept in a field. Both methods log failures to RedisService.Log and
 * return empty results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FormSystem.Common;
using FormSystem.DAL;

namespace FormSystem.BLL

{
    public class B_Rpt_BucketErrorAnalyse
    {
        /// <summary>
        /// Created with the object and used by every GetWeightRecord call.
        /// </summary>
        D_Rpt_BucketErrorAnalyse d_Rpt_BucketErrorAnalyse = new D_Rpt_BucketErrorAnalyse( );

        /// <summary>
        /// 获取料仓号ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanks( )
        {
            try

            {
                DataTable dtSource = new DataTable();
                dtSource.Columns.Add( "TankNo" );
                dtSource.Columns.Add( "TankName" );
                //新增空行
                DataRow drNull = dtSource.NewRow();
                drNull[ "TankNo" ] = string.Empty;
                drNull[ "TankName" ] = string.Empty;
                // The blank row is added first, so the list starts with an empty choice.
                dtSource.Rows.Add( drNull );
                //获取料仓个数
                int TankCount = Veltevex.MachineNum();
                // Rows are numbered from 1: when MachineNum() returns 3 the table holds "", "1",
                // "2", "3"; when it returns 0 or less only the blank row remains.
                for ( int i = 0; i < TankCount; i++ )

                {
                    DataRow dr = dtSource.NewRow();
                    dr[ "TankNo" ] = ( i + 1 ).ToString( );
                    dr[ "TankName" ] = ( i + 1 ).ToString( );
                    dtSource.Rows.Add( dr );
                }
                return dtSource;
            }
            catch ( Exception ex )
            {
                RedisService.Log.GetIns( ).WriteErrorLog( ex, RedisService.Log.LogType.ADMIN_OPERATION );
                // The fallback table has no TankNo or TankName columns.
                return new DataTable( );
            }
        }

        /// <summary>
        /// 实时显示表格，数据来源于内存
        /// </summary>
        /// <param name="dateTimeFrom">起始时间</param>
        /// <param name="dateTimeTo">结束时间</param>
        /// <param name="tankNo">料仓号</param>
        /// <returns></returns>
        public Tuple<DataTable, List<string> > GetWeightRecord( DateTime dateTimeFrom , DateTime dateTimeTo ,
            string tankNo )
        {
            try

            {
                return d_Rpt_BucketErrorAnalyse.GetWeightRecord ( dateTimeFrom , dateTimeTo , tankNo );
            }

            catch ( Exception ex )

            {
                RedisService.Log.GetIns( ).WriteErrorLog ( ex, RedisService.Log.LogType.ADMIN_OPERATION );
                // Callers always receive a non-null tuple; on failure its table and its list are
                // both empty.
                return new Tuple<DataTable, List<string>>( new DataTable () , new List<string>() );
            }
        }
    }
}
