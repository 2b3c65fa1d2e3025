/*
 * Business-layer front for work orders: each public method creates a fresh D_WorkOrder, passes its
 * arguments through, and returns the data-layer result unchanged. No state is kept between calls,
 * so the methods can be called in any order and each call gets its own data-access object. Most
 * methods rethrow failures with a bare throw, which keeps the original stack trace. The four
 * DataSet-returning methods use throw ex instead. UpdateWorkOrderState turns any failure into
 * false, and BucketStockWorkOrder runs its data call on a BackgroundWorker and reports errors in a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using FormSystem.DAL;
using FormSystem.Model;
using System.ComponentModel;
using Microsoft.Win32;

namespace FormSystem.BLL
{
    /// <summary>
    /// The class has no fields, so separate instances behave identically and nothing is shared
    /// between calls.
    /// </summary>
    public class B_WorkOrder
    {
        /// <summary>
        /// The formula entry table for the given FGUID comes straight from the data layer; any
        /// exception reaches the caller with its stack trace intact.
        /// </summary>
        public DataTable GetFormulaEntry(string FGUID)
        {
            try
            {
                return new D_WorkOrder().GetFormulaEntry(FGUID);
            }
            catch
            {
                throw;
            }
        }

        public void AddWorkOrder(WorkOrderModel wom)
        {
            try
            {
                new D_WorkOrder().AddWorkOrder(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The order number string is produced entirely by the data layer; nothing here formats or
        /// checks it.
        /// </summary>
        public string GetWorkOrderNo()
        {
            try
            {
                return new D_WorkOrder().GetWorkOrderNo();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Null dates, the state list and isDefault are forwarded as given, so how an open date
        /// range or an empty state list filters is decided in D_WorkOrder.
        /// </summary>
        public DataTable GetWorkOrder(string ProductNo, DateTime? DateF, DateTime? dateT, List<string> ltState, bool isDefault)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrder(ProductNo, DateF, dateT, ltState, isDefault);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This only reports whether deletion is allowed; DeleteWorkOrder below does not call it,
        /// so a caller that wants the guard must check first.
        /// </summary>
        public bool CanBeDeleteWorkOrder(string ID)
        {
            try
            {
                return new D_WorkOrder().CanBeDeleteWorkOrder(ID);
            }
            catch
            {
                throw;
            }
        }

        public void DeleteWorkOrder(string ID)
        {
            try
            {
                new D_WorkOrder().DeleteWorkOrder(ID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The int result is not interpreted here; callers must know what the data layer's values
        /// mean.
        /// </summary>
        public int CanBeModifyTargetBatchNum(WorkOrderModel wom)
        {
            try
            {
                return new D_WorkOrder().CanBeModifyTargetBatchNum(wom);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Neither this check nor CanBeModifyTargetBatchNum is called by UpdateWorkOrder, so
        /// validation is the caller's job before updating.
        /// </summary>
        public bool isTargetBatchNumOK(WorkOrderModel wom)
        {
            try
            {
                return new D_WorkOrder().isTargetBatchNumOK(wom);
            }
            catch
            {
                throw;
            }
        }
        public void UpdateWorkOrder(WorkOrderModel wom)
        {
            try
            {
                new D_WorkOrder().UpdateWorkOrder(wom);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Only the finished batch count is meant to change here, unlike the full update above;
        /// both take the same model type.
        /// </summary>
        public void UpdateFinishBatchNum(WorkOrderModel wom)
        {
            try
            {
                new D_WorkOrder().UpdateFinishBatchNum(wom);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Both rows' ids and their sort values go to the data layer in one call, so a swap of two
        /// positions is handled there as a single request.
        /// </summary>
        public void UpdateWorkOrderSort(int id1, int id2, int SortID1, int SortID2)
        {

            try
            {
                new D_WorkOrder().UpdateWorkOrderSort(id1, id2, SortID1, SortID2);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// The parameterless and object overloads return a DataSet; their obj argument is passed
        /// untyped and unchecked.
        /// </summary>
        public DataSet GetWorkOrder()
        {
            try
            {
                return new D_WorkOrder().GetWorkOrder();
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex keeps the exception object but restarts its stack trace
                // at this line, so frames from D_WorkOrder no longer appear in it.
                throw ex;
            }
        }

        public DataSet GetWorkOrder(object obj)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrder(obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrderUpdateParameter(strWorkOrderNo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as the single-argument overload, with the extra untyped obj forwarded to the data
        /// layer.
        /// </summary>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo, object obj)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrderUpdateParameter(strWorkOrderNo, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the state was updated and false when the update failed, so callers can
        /// use the return value to tell whether the order state changed.
        /// </summary>
        public bool UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            try
            {
                new D_WorkOrder().UpdateWorkOrderState(strWorkOrderNo, OrderState);
            }
            catch (Exception)
            {
                // The caught exception is discarded, so the caller learns only that the update
                // failed, not why.
                return false;
            }

            return true;
        }

        /// <summary>
        /// This check and CanBeEndSWSWorkOrder only report; EndWorkOrder does not call either of
        /// them.
        /// </summary>
        public bool CanBeEndWorkOrder(string strWorkOrderNo)
        {
            try
            {
                return new D_WorkOrder().CanBeEndWorkOrder(strWorkOrderNo);

            }
            catch
            {
                throw;
            }
        }

        public bool CanBeEndSWSWorkOrder(string strWorkOrderNo)
        {
            try
            {
                return new D_WorkOrder().CanBeEndSWSWorkOrder(strWorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public void EndWorkOrder(string strWorkOrderNo)
        {
            try
            {
                new D_WorkOrder().EndWorkOrder(strWorkOrderNo);

            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderFormula(string WorkOrderNo)
        {

            try
            {
                return new D_WorkOrder().GetWorkOrderFormula(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only starts the booking and always returns true. The work runs on a thread-pool thread,
        /// and any exception from the data layer is shown in a message box when the work completes.
        /// </summary>
        public bool BucketStockWorkOrder(string WorkOrderNo, int Flag)
        {
            // The worker is local to this call and not stored, so nothing can cancel it or track
            // its progress afterwards.
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += delegate (object send, DoWorkEventArgs args)
            {
                try
                {
                    // An exception thrown here ends DoWork; the BackgroundWorker catches it and
                    // passes it to RunWorkerCompleted as args.Error instead of letting it escape
                    // the worker thread.
                    new D_WorkOrder().BucketStockWorkOrder(WorkOrderNo, Flag);
                }
                catch (Exception)
                {
                    throw;
                }
            };
            // The completion handler shows any error from the background work.
            worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
            {
                // When the worker is started from a WinForms UI thread, this handler runs back on
                // that thread, so the message box appears on the UI thread.
                if (args.Error != null)
                    MessageBox.Show(args.Error.Message);
            };
            worker.RunWorkerAsync();
            // Reached as soon as the work is queued, so a true result says nothing about whether
            // the booking succeeded.
            return true;
        }
        public DataTable GetFinishedWorkOrder(DateTime DtFrom, DateTime DtTo)
        {
            try
            {
                return new D_WorkOrder().GetFinishedWorkOrder(DtFrom, DtTo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Both the table and the grid control go to the data layer, so the save there can depend
        /// on the grid's state as well as the table.
        /// </summary>
        public void SaveRejectsWeight(DataTable dt, DataGridView dgv)
        {
            try
            {
                new D_WorkOrder().SaveRejectsWeight(dt, dgv);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetWorkOrderForExport(string WorkOrderNo)
        {

            try
            {
                return new D_WorkOrder().GetWorkOrderForExport(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderForExportToMainScale(string WorkOrderNo)
        {
            try
            {
                // This is the same D_WorkOrder type the other methods use, written with its full
                // namespace.
                return new FormSystem.DAL.D_WorkOrder().GetWorkOrderForExportToMainScale(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderForExport_Stock(string WorkOrderNo)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrderForExport_Stock(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The int returned by the data layer's import is passed back without interpretation.
        /// </summary>
        public int ImportWorkOrder(DataTable dt)
        {
            try
            {
                return new D_WorkOrder().ImportWorkOrder(dt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The yes-or-no answer for the formula code is computed entirely in the data layer.
        /// </summary>
        public bool OneMicroMaterialatLeast(string sFormulaCode)
        {
            try
            {
                return new D_WorkOrder().OneMicroMaterialatLeast(sFormulaCode);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderInfoForModbus(string WorkOrderNo)
        {
            try
            {
                return new D_WorkOrder().GetWorkOrderInfoForModbus(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The machine code selects which jump candidates the data layer returns.
        /// </summary>
        public DataTable GetSWSJumpWorkOrder(int MachineCode)
        {
            try
            {
                return new D_WorkOrder().GetSWSJumpWorkOrder(MachineCode);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The order number, row id and sort position are forwarded together, so the data layer
        /// applies the jump in one call.
        /// </summary>
        public void SWSJumpWorkOrder(string WorkOrderNo, int nID, int nSortID)
        {
            try
            {
                new D_WorkOrder().SWSJumpWorkOrder(WorkOrderNo, nID, nSortID);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWords(string WordClassCode, int TypeCode, string str = null)
        {
            try
            {
                // The call goes to GetWordsXml; str defaults to null and is forwarded as is.
                return new D_WorkOrder().GetWordsXml(WordClassCode, TypeCode, str);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// This is one of four export queries keyed by order number; each one forwards to its own
        /// data-layer method.
        /// </summary>
        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {

            try
            {
                return new D_WorkOrder().GetWorkOrderForExport_Alarm(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }
    }
}
