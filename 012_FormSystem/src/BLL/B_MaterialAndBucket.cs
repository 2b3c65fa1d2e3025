/*
 * Forwards material, bucket, machine and word-list requests to D_MaterialAndBucket, creating a new
 * data-layer object on every call, so no state is kept between calls. Most methods pass exceptions
 * up with a bare rethrow; GetBucketsQty, GetMaterialBuckets, getBucketStocks and uptBucketStocks
 * catch the exception and throw the caught variable, which still hands it to the caller. The save
 * methods receive both the DataTable and its DataGridView, so the data layer works with the UI
 * control as well as with the rows. Existence and deletability checks are separate calls from the
 * adds and deletes.
 */
using FormSystem.DAL;
using FormSystem.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace FormSystem.BLL
{
    public class B_MaterialAndBucket
    {
        /// <summary>
        /// 读取物料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterials()
        {
            try
            {
                return new D_MaterialAndBucket().GetMaterials();
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断物料编码是否存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                // AddParts does not call this, so a duplicate check must be a separate call made
                // before it.
                return new D_MaterialAndBucket().isPartNoExisting(pm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 新增物料
        /// </summary>
        /// <param name="GroupModel"></param>
        public void AddParts(PartsModel pm)
        {
            try
            {
                new D_MaterialAndBucket().AddParts(pm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存全部物料
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                // Rows and the grid that shows them go down together, tying this save to the
                // WinForms control.
                new D_MaterialAndBucket().SaveParts(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 物料能否删除
        /// </summary>
        /// <param name="PartNo"></param>
        /// <returns></returns>
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                // Deletability is decided in the data layer from PartNo alone.
                return new D_MaterialAndBucket().CanBeDelete(PartNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取称量机名称
        /// </summary>
        /// <returns></returns>
        public DataTable GetMachines()
        {
            try
            {
                return new D_MaterialAndBucket().GetMachines();
            }
            catch { throw; }
        }

        /// <summary>
        /// 读取桶号信息
        /// </summary>
        /// <param name="MachineID"></param>
        /// <returns></returns>
        public DataTable GetBuckets(string MachineID)
        {
            try
            {
                // MachineID is a string here, while GetMaterialBuckets takes the machine ID as an
                // int.
                return new D_MaterialAndBucket().GetBuckets(MachineID);
            }
            catch { throw; }
        }

        /// <summary>
        /// 读取物料名称
        /// </summary>
        /// <returns></returns>
        public DataTable GetPartNoList()
        {
            try
            {
                return new D_MaterialAndBucket().GetPartNoList();
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存全部桶号
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveBuckets(DataTable dt, DataGridView dgv)
        {
            try
            {
                // As with SaveParts, the table and its grid are handed to the data layer in one
                // call.
                new D_MaterialAndBucket().SaveBuckets(dt, dgv);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 读取桶号下的物料余量信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetBucketsQty()
        {
            try
            {
                return new D_MaterialAndBucket().GetBucketsQty();
            }
            catch (Exception ex)
            {
                // The caught exception is thrown again to the caller rather than replaced by a
                // fallback DataSet.
                throw ex;
            }
        }
        /// <summary>
        /// 读取指定接口的物料信息
        /// </summary>
        /// <param name="machineID">机号ID</param>
        /// <returns></returns>
        public DataSet GetMaterialBuckets(int machineID)
        {
            try
            {
                return new D_MaterialAndBucket().GetMaterialBuckets(machineID);
            }
            catch (Exception ex)
            {
                // The int machineID reaches the data layer unchanged; failures go back to the
                // caller in the same way as in GetBucketsQty.
                throw ex;
            }
        }
        /// <summary>
        /// 获取桶的料重
        /// </summary>
        /// <returns></returns>
        public DataTable getBucketStocks()
        {
            try
            {
                return new D_MaterialAndBucket().getBucketStocks();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 更新桶的料重
        /// </summary>
        /// <returns></returns>
        public void uptBucketStocks(DataTable dtBucket)
        {
            try
            {
                // The whole bucket table is written in one data-layer call; its rows and values
                // are not checked here.
                new D_MaterialAndBucket().uptBucketStocks(dtBucket);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 读取词语XML
        /// </summary>
        /// <param name="WordClassCode">词语类名</param>
        /// <param name="TypeCode">0中文 1英语 2日语</param>
        /// <param name="str">读取子类名称 为null不读取，为empty读取所有</param>
        /// <returns></returns>
        public DataTable GetWords(string WordClassCode, int TypeCode, string str = null)
        {
            try
            {
                // str is forwarded as given, so null and empty keep the distinct meanings the
                // parameter doc gives them.
                return new D_MaterialAndBucket().GetWordsXml(WordClassCode, TypeCode, str);
            }
            catch
            {
                throw;
            }
        }
    }
}
