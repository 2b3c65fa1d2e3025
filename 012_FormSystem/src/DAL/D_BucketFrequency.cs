/*
 * Reads and writes rows of the BucketFrequency table, which holds a tank number, low and high
 * frequency, interval and length for each row. Rows can be listed by tank number or fetched by ID,
 * and a single model is saved by update or insert. Grid edits are passed on together with the
 * table's column list, and rows can be checked for a duplicate tank number or deleted by ID. Each
 * method builds its SQL in a StringBuilder and runs it on a new DB instance, so calls share no
 * state.
 */
using FormSystem.dbHelper;
using FormSystem.Model;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FormSystem.DAL
{
    public class D_BucketFrequency
    {
        /// <summary>
        /// 取得皮重频率表信息
        /// </summary>
        public DataTable GetBucketFrequency()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Sorting by TankNo returns the rows in tank-number order rather than insertion
                // order.
                strSql.AppendLine(" select ID, TankNo, LowFrequency, HighFrequency, Interval, Length from [dbo].[BucketFrequency] order by TankNo");
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch (Exception e)
            {
                // Any error is passed straight back to the caller, and nothing is handled here.
                throw e;
            }
        }

        /// <summary>
        /// 取得配置皮重频率信息
        /// </summary>
        public DataTable GetBucketFrequency(string id)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select ID, TankNo, LowFrequency, HighFrequency, Interval, Length from [dbo].[BucketFrequency] ");
                // A null id converts to 0, so no row matches and an empty table comes back. An
                // empty or non-numeric id throws FormatException before any query runs.
                strSql.AppendLine(" where ID = " + Convert.ToInt32(id));
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 保存皮重频率设置
        /// </summary>
        /// <param name="bucketFrequencyModel"></param>
        public void SaveBucketFrequency(BucketFrequencyModel bucketFrequencyModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                //更新皮重频率设置
                if (bucketFrequencyModel.ID > 0)
                {
                    strSql.AppendLine(" update [dbo].[BucketFrequency] ");
                    strSql.AppendLine(string.Format("set TankNo = {0},LowFrequency = {1},HighFrequency = {2},Interval = {3},Length = {4} ",
                                                    bucketFrequencyModel.TankNo, bucketFrequencyModel.LowFrequency, bucketFrequencyModel.HighFrequency, bucketFrequencyModel.Interval, bucketFrequencyModel.Length));
                    strSql.AppendLine(" where ID = " + bucketFrequencyModel.ID);
                }
                //新建皮重频率设置
                else
                {
                    strSql.AppendLine(" insert into [dbo].[BucketFrequency](TankNo, LowFrequency, HighFrequency, Interval, Length) ");
                    strSql.AppendLine(string.Format(" values({0},{1},{2},{3},{4}) ", bucketFrequencyModel.TankNo, bucketFrequencyModel.LowFrequency, bucketFrequencyModel.HighFrequency, bucketFrequencyModel.Interval, bucketFrequencyModel.Length));
                }
                new DB().ExecuteNonQuery(strSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 保存皮重频率列表
        /// </summary>
        public void SaveBucketFrequency(DataTable dt, DataGridView dgv)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select ID, TankNo, LowFrequency, HighFrequency, Interval, Length");
                // The condition 1=0 matches no row, so this query gives only the column layout
                // that SaveDgvChg receives along with the table and the grid.
                strSql.AppendLine(" from [dbo].[BucketFrequency] where 1=0");
                new DB().SaveDgvChg(strSql.ToString(), dt, dgv);

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 检查TankNo是否存在
        /// </summary>
        public bool IsExistTankNo(int TankNo, string id)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select count(ID) q from [dbo].[BucketFrequency] where TankNo=" + TankNo);
                // Leaving out the row's own ID lets an edited row keep its tank number. For
                // example, if row 3 has TankNo 5, calling with (5, "3") counts 0 and returns
                // false. Calling with (5, null) counts 1 and returns true.
                if (!string.IsNullOrEmpty(id))
                    strSql.AppendLine(" and ID != " + Convert.ToInt32(id));
                return Convert.ToInt32(new DB().ExecuteScalar(strSql.ToString())) > 0 ? true : false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 删除皮重频率设置
        /// </summary>
        public void DelBucketFrequency(string id)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The ID is converted before formatting, so a non-numeric id fails before the
                // delete is sent.
                strSql.AppendLine(string.Format(" delete from BucketFrequency where ID = {0}", Convert.ToInt32(id)));
                new DB().ExecuteNonQuery(strSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
