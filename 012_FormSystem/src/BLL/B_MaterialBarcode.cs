using FormSystem.DAL;
using FormSystem.Model;
using RedisService;
using System;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// Read and check methods log failures and return a fallback instead of throwing; add, delete,
    /// storage and import methods log failures and rethrow them to the caller.
    /// </summary>
    public class B_MaterialBarcode
    {
        #region material barcode
        /// <summary>
        /// 物料条码
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public DataTable GetMaterialBarcodes(MaterialBarcodeModel mbm)
        {
            try
            {
                return new D_MaterialBarcode().GetMaterialBarcodes(mbm);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                // An empty table on failure looks the same as "no barcodes".
                return new DataTable();
            }            
        }

        /// <summary>
        /// 条码是否存在
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public bool IsBarcodeExsiting(MaterialBarcodeModel mbm)
        {
            try
            {
                return new D_MaterialBarcode().IsBarcodeExsiting(mbm);
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                // On failure the barcode is reported as existing, so a failed check blocks the add
                // rather than allowing a duplicate.
                return true;
            }    
        }

        /// <summary>
        /// 新增条码
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                new D_MaterialBarcode().AddBarcode(mbm);
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so the caller knows the barcode was not added.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                throw;
            }  
        }

        /// <summary>
        /// 条码能否删除
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public bool BarcodeCanBeDelete(MaterialBarcodeModel mbm)
        {
            try
            {
                return new D_MaterialBarcode().BarcodeCanBeDelete(mbm);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                // On failure deletion is refused, so a failed check never lets a delete go ahead.
                return false;
            }      
        }

        /// <summary>
        /// 删除条码
        /// </summary>
        public void DeleteBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                new D_MaterialBarcode().DeleteBarcode(mbm);
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so the caller knows the barcode was not
                // deleted.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                throw;
            }  
        }

        /// <summary>
        /// 读取物料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetParts()
        {
            try
            {
                return new D_MaterialBarcode().GetParts();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                return new DataTable();
            }  
        }

        /// <summary>
        /// 读取称量机料仓信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTankAndMaterials()
        {
            try
            {
                return new D_MaterialBarcode().GetTankAndMaterials();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                return new DataTable();
            }  
        }

        /// <summary>
        /// 料仓投入无条码粉料
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="TankNo"></param>
        /// <param name="dWt"></param>
        public void AddTankStorageWithoutBarcode(string MaterialNo, string TankNo, decimal dWt)
        {
            try
            {
                // dWt is passed unchecked; zero or negative weights reach the data layer as they
                // are. Failures are logged and rethrown.
                new D_MaterialBarcode().AddTankStorageWithoutBarcode(MaterialNo, TankNo, dWt);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                throw;
            }  
        }

        /// <summary>
        /// 导入条码信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="NeedCheckExpirationDate">校验有效期</param>
        /// <returns></returns>
        public int ImportBarcode(DataTable dt, bool NeedCheckExpirationDate)
        {
            try
            {
                return new D_MaterialBarcode().ImportBarcode(dt, NeedCheckExpirationDate);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                // The error is rethrown so a failed import is not mistaken for an empty one.
                throw;
            }  
        }

        /// <summary>
        /// 读取主料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMSMaterials()
        {
            try
            {
                return new D_MaterialBarcode().GetMSMaterials();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                return new DataTable();
            }  
        }

        /// <summary>
        /// 获取所有未使用的主料条码
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterialBarcode()
        {
            try
            {
                return new D_MaterialBarcode().GetMaterialBarcode();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                return new DataTable();
            }
        }

        /// <summary>
        /// 主料料仓投入主料
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="dWt"></param>
        /// <param name="Barcode"></param>
        /// <param name="LotNo"></param>
        public void AddMSTankStorage(string MaterialNo, decimal dWt, string Barcode, string LotNo,int MachineID)
        {
            try
            {
                // The error is logged and rethrown, so the caller knows when the stock was not
                // recorded.
                new D_MaterialBarcode().AddMSTankStorage(MaterialNo, dWt, Barcode, LotNo,MachineID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ADMIN_OPERATION);
                throw;
            } 
        }
        #endregion
    }
}
