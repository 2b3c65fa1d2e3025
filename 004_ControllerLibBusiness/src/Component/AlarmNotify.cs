/*
 * Tracks active alarms that arrive as device value updates and exposes them for data binding.
 * AlarmChange and LightAlarmsChange take a device update, where Value "1" raises an alarm and "0"
 * clears it, and add or remove entries in two private PList collections. Insert and delete events
 * on those lists drive the derived state: changes to the main list rebuild ErrorMessage and the
 * AlarmLists copy, and changes to the light list set PCWriteLight. ChangeLanguage re-translates
 * the tracked descriptions from the language dictionary and then runs the same refresh by hand.
 * Each method and handler catches exceptions and logs them instead of rethrowing.
 */
using Common;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ControllerLib.Business.Component
{
    public class AlarmNotify : INotifyPropertyChanged,IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Maps a language code to translated alarm text. The constructor stores the caller's
        /// dictionary instance, so ChangeLanguage sees whatever entries that dictionary holds when
        /// it runs.
        /// </summary>
        Dictionary<string, string> AlarmLanguage { get; }

        /// <summary>
        /// Active alarms. AlarmChange keeps at most one entry per ClientHandle, because it adds
        /// only when no entry with that handle exists.
        /// </summary>
        PList<AlarmModel> AlarmModels { get; set; }

        /// <summary>
        /// Active light alarms. LightAlarmsChange matches on ClientHandle and AlarmType together,
        /// so one handle can hold several entries of different types.
        /// </summary>
        PList<AlarmModel> PCLightAlarms { get; set; }

        /// <summary>
        /// Bound view of AlarmModels made of separate copies, which RefreshAlarmList rebuilds on
        /// every change.
        /// </summary>
        public AsyncObservableCollection<AlarmModel> AlarmLists { get; }

        private bool _PCReadLight;
        private bool _PCWriteLight;
        private string _ErrorMessage = "";

        public AlarmNotify(Dictionary<string,string> AlarmLanguage, Dictionary<string, string> systemConfig)
        {
            try
            {
                this.AlarmLanguage = AlarmLanguage;
                AlarmModels = new PList<AlarmModel>();
                // Insert and delete share one handler because the text and list are recomputed
                // from the whole collection, not from the item that changed.
                AlarmModels.OnInsert += AlarmModels_OnChange;
                AlarmModels.OnDelete += AlarmModels_OnChange;

                PCLightAlarms = new PList<AlarmModel>();
                PCLightAlarms.OnInsert += PCLightAlarms_OnChange;
                PCLightAlarms.OnDelete += PCLightAlarms_OnChange;
                AlarmLists = new AsyncObservableCollection<AlarmModel>();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }
        public void AlarmChange(RedisService.DeviceItem.Device device)
        {
            try
            {
                // Looks up by ClientHandle only, so the device's Type plays no part in deciding
                // whether the alarm already exists.
                AlarmModel alarmModel = AlarmModels.Where(c => c.ClientHandle == device.ClientHandle)?.FirstOrDefault();
                // Raises only when the alarm is not yet tracked and both LanguageCode and
                // Description are non-blank; other updates are dropped without logging. A Value
                // other than "1" or "0" changes nothing. Example: Value "1" with LanguageCode "A1"
                // present in AlarmLanguage stores the dictionary text; if "A1" is absent, the
                // device's own Description is stored.
                if (device.Value == "1" && alarmModel == null
                    && !string.IsNullOrWhiteSpace(device.LanguageCode) && !string.IsNullOrWhiteSpace(device.Description))
                {
                   AlarmModels.Add(new AlarmModel()
                   {
                       ClientHandle = device.ClientHandle,
                       AlarmType = device.Type,
                       Description = AlarmLanguage.ContainsKey(device.LanguageCode) ? AlarmLanguage[device.LanguageCode].ToString():device.Description,
                       LanguageCode =device.LanguageCode,
                   });
                }
                else if (device.Value == "0" && alarmModel != null)
                {
                    // Removing the tracked entry fires the delete event, which refreshes
                    // ErrorMessage and AlarmLists.
                    AlarmModels.Remove(alarmModel);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }

        /// <summary>
        /// Re-translates each tracked alarm. A code that is missing from the dictionary keeps its
        /// current description rather than reverting to the device text.
        /// </summary>
        public void ChangeLanguage()
        {
            try
            {
                if (AlarmModels != null)
                {
                    foreach (var item in AlarmModels)
                    {
                        item.Description = AlarmLanguage.ContainsKey(item.LanguageCode) ? AlarmLanguage[item.LanguageCode].ToString() : item.Description;
                    }
                    // Editing descriptions fires no insert or delete event, so the refresh handler
                    // is called directly. It ignores both arguments, so passing null is harmless.
                    this.AlarmModels_OnChange(null, null);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }
        /// <summary>
        /// Recomputes everything from the full AlarmModels list. Example: alarms described "X" and
        /// "Y" give ErrorMessage "X,Y", and an empty list gives "".
        /// </summary>
        private void AlarmModels_OnChange(object sender, NListEventArgs<AlarmModel> e)
        {
            try
            {
                ErrorMessage = string.Join(",", AlarmModels.Select(a => a.Description));
                OnPropertyChanged("ErrorMessage");
                RefreshAlarmList();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }


        private void RefreshAlarmList()
        {
            try
            {
                // Clearing and refilling the list, rather than patching it, keeps AlarmLists in
                // the same order as AlarmModels. Because the entries are copies, later edits to
                // AlarmModels items stay invisible here until the next rebuild.
                AlarmLists.Clear();
                foreach (var item in AlarmModels)
                {
                    AlarmLists.Add(new AlarmModel()
                    {
                        ClientHandle = item.ClientHandle,
                        AlarmType = item.AlarmType,
                        LanguageCode = item.LanguageCode,
                        Description = item.Description,
                    });
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }



        public string ErrorMessage
        {
            get { return this._ErrorMessage; }
            set
            {
                if (this._ErrorMessage != value)
                {
                    this._ErrorMessage = value;

                }
                // Notification is raised on every assignment, even when the value is unchanged.
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        public void LightAlarmsChange(RedisService.DeviceItem.Device device)
        {
            try
            {
                // Matches on handle and type together, unlike AlarmChange.
                AlarmModel alarmModel = PCLightAlarms.Where(c => c.ClientHandle == device.ClientHandle && c.AlarmType == device.Type)?.FirstOrDefault();
                // Light alarms track presence only, so no description or language code is
                // required.
                if (device.Value == "1" && alarmModel == null)
                {
                    PCLightAlarms.Add(new AlarmModel()
                    {
                        ClientHandle = device.ClientHandle,
                        AlarmType = device.Type,
                    });
                }
                else if (device.Value == "0" && alarmModel != null)
                {
                    PCLightAlarms.Remove(alarmModel);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }
        private void PCLightAlarms_OnChange(object sender, NListEventArgs<AlarmModel> e)
        {
            try
            {
                // PCWriteLight is true while at least one light alarm is active and turns false
                // once the list empties.
                if (PCLightAlarms != null && PCLightAlarms.Count > 0)
                {
                    this.PCWriteLight = true;
                }
                else
                {
                    this.PCWriteLight = false;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }


        public bool PCReadLight
        {
            get { return this._PCReadLight; }
            set
            {
                if (this._PCReadLight != value)
                {
                    this._PCReadLight = value;

                }
                this.OnPropertyChanged("PCReadLight");
            }
        }
        public bool PCWriteLight
        {
            get { return this._PCWriteLight; }
            set
            {
                if (this._PCWriteLight != value)
                {
                    this._PCWriteLight = value;

                }
                this.OnPropertyChanged("PCWriteLight");
            }
        }

        public void Dispose()
        {
        }
    }
}
