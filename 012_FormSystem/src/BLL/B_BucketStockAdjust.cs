/*
 * Business layer for bucket stock adjustment, with a fresh D_BucketStockAdjust for each call. The
 * read methods log failures to the task log and return an empty DataTable instead of throwing. The
 * save method logs and rethrows. BucketStockWorkOrder starts the work-order update on a
 * BackgroundWorker and returns before that update has run.
 */
using RedisService;
using FormSystem.DAL;
using FormSystem.Model;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// 称料斗库存调整——业务层
    /// </summary>
    public class B_BucketStockAdjust
    {
        public DataTable GetBucketStock()
        {
            try
            {
                return new D_BucketStockAdjust().GetBucketStock();
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                // The fallback table has no columns, so callers that index columns by name must
                // check for it first. An empty table can mean no data or a failed read.
                return new DataTable();
            }
        }

        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                // Save errors are logged and then passed on to the caller.
                new D_BucketStockAdjust().SaveBucketStockAdjustment(lt);
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                throw;
            }
        }

        public DataTable GetAdjustmentRecord(DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                return new D_BucketStockAdjust().GetAdjustmentRecord(dtFrom, dtTo);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                return new DataTable();
            }
        }
        
        /// <summary>
        /// 获取系统发生微损的料斗
        /// </summary>
        /// <returns></returns>
        public DataTable GetBuckStockMS()
        {
            try
            {
                return new D_BucketStockAdjust().GetBuckStockMS();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                return new DataTable();
            }
        }

        /// <summary>
        /// 更新工单对应的料斗
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Flag"></param>
        /// <returns></returns>
        public bool BucketStockWorkOrder(string WorkOrderNo, int Flag)
        {
            try
            {
                // BackgroundWorker catches exceptions thrown in DoWork and passes them to
                // RunWorkerCompleted through args.Error. The rethrow inside the handler therefore
                // ends up there, not in the catch below.
                BackgroundWorker bkg = new BackgroundWorker();
                bkg.DoWork += (send, args) =>
                {
                    try
                    {
                        new D_BucketStockAdjust().BucketStockWorkOrder(WorkOrderNo, Flag);
                    }
                    catch (Exception) { throw; }
                };
                // The completion handler shows any error from the background work.
                bkg.RunWorkerCompleted += (send, args) =>
                {
                    // When the worker is started from a WinForms UI thread, this handler runs on
                    // that thread, so the message box appears there.
                    if (args.Error != null)
                        System.Windows.Forms.MessageBox.Show(args.Error.Message);
                };

                // RunWorkerAsync returns at once, so the true below only means the update was
                // started, not that it succeeded.
                bkg.RunWorkerAsync();

                return true;

            }
            catch (Exception ex)
            {
                // Reached only when creating or starting the worker throws. Flag and WorkOrderNo
                // are not checked here at all.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                return false;
            }
            
        }
    }
}
