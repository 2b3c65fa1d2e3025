/*
 * Holds the rules for bucket frequency settings. The data methods each create a fresh
 * D_BucketFrequency and forward the call, while pdFrequencyInterval and getInterval work on a
 * BucketFrequencyModel in memory only. pdFrequencyInterval checks that the low frequency, high
 * frequency and interval form an exact stepped range and stores the step count in the model.
 * getInterval lists the step sizes that would land exactly on the high frequency.
 */
using AutoScale.Model;
using FormSystem.Common;
using FormSystem.DAL;
using FormSystem.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace FormSystem.BLL
{
    public class B_BucketFrequency
    {
        public DataTable GetBucketFrequency()
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            return dBucketFrequency.GetBucketFrequency();
        }

        public DataTable GetBucketFrequency(string id)
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            return dBucketFrequency.GetBucketFrequency(id);
        }

        public void SaveBucketFrequency(BucketFrequencyModel bucketFrequencyModel)
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            dBucketFrequency.SaveBucketFrequency(bucketFrequencyModel);
        }

        public void SaveBucketFrequency(DataTable dt, DataGridView dgv)
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            dBucketFrequency.SaveBucketFrequency(dt,dgv);
        }

        public bool IsExistTankNo(int TankNo, string ID)
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            return dBucketFrequency.IsExistTankNo (TankNo,ID);
        }

        public void DelBucketFrequency(string id)
        {
            D_BucketFrequency dBucketFrequency = new D_BucketFrequency();
            dBucketFrequency.DelBucketFrequency(id);
        }

        /// <summary>
        /// Returns an empty string when the range is valid and a looked-up message otherwise. The
        /// checks run in order, so a negative low frequency is reported before a bad interval, and
        /// equal limits are reported only after the interval passes.
        /// </summary>
        public string pdFrequencyInterval(BucketFrequencyModel model)
        {
            if (model.LowFrequency < 0)
            {
                return Veltevex.GetWordByCode("A0068", "最低频率必须大于等于0");//min frequency must >= 0
            }
            else if (model.LowFrequency > model.HighFrequency)
            {
                return Veltevex.GetWordByCode("A0069", "最低频率必须小于最高频率");//min  frequency must < max frequency
            }

            int j = model.Interval;
            if (j <= 0)
            {
                return Veltevex.GetWordByCode("A0070", "间隔必须大于零");//interval must > 0
            }

            int i = model.LowFrequency;
            int count = 0;
            if (i == model.HighFrequency)
            {
                return Veltevex.GetWordByCode("A0071", "最低频率和最高频率不能相同");//min frequency and max frequency can not equals
            }
            // Steps up from the low frequency by the interval until it reaches or passes the high
            // one. With 10 to 50 by 10, the loop stops at 50 after 4 steps; by 15, it stops at 55,
            // so the range is rejected.
            while (i < model.HighFrequency)
            {
                i += j;
                count++;
            }
            if (i > model.HighFrequency)
            {
                return Veltevex.GetWordByCode("A0072", "间隔值不正确");//interval error
            }
            else
            {
                model.Interval = j;
                // Length counts steps, which is one less than the frequencies visited: 10, 20, 30,
                // 40, 50 gives 4. The model is written only on success.
                model.Length = count;
                return string.Empty;
            }
        }

        public DataTable getInterval(BucketFrequencyModel model)
        {
            DataTable dt = new DataTable();

            DataColumn dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");
            dc.ColumnName = "id";
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");
            dc.ColumnName = "value";
            dt.Columns.Add(dc);

            int i = model.LowFrequency;
            int j = model.HighFrequency;
            if (i == j)
            {
                // Equal limits return the two-column table with no rows.
                return dt;
            }

            // Keeps each step size k from 2 up to HighFrequency that lands exactly on
            // HighFrequency, meaning High minus Low is a multiple of k. For example, 10 to 22
            // yields 2, 3, 4, 6 and 12. Step 1 is never listed, and when Low exceeds High no k
            // matches.
            for (int k = 2; k <= j; k++)
            {
                i = model.LowFrequency;
                while (i < j)
                {
                    i += k;
                }
                if (i == j)
                {
                    DataRow dr = dt.NewRow();
                    dr["id"] = k;
                    dr["value"] = k;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
    }
}
