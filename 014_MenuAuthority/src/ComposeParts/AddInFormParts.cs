/*
 * Loads form add-ins through MEF by scanning the executable assemblies in the given folders under
 * the application base directory and filling the import list with factories for every
 * `IFormManageCompose` export found. Before composing, it registers the system configuration,
 * login user, language tables and expiry callback under fixed contract names, so discovered parts
 * can import them by those names.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System;
using System.IO;
using ComponentParts;
using RedisService;
using ComponentParts.IComposeEvent;

namespace MenuAuthority.ComposeParts
{
    /// <summary>
    /// 窗体部件
    /// </summary>
    public class AddInFormParts
    {
        /// <summary>
        /// Each `ExportFactory` creates a new part instance per `CreateExport` call and carries
        /// that export's metadata dictionary; the property stays null if composition never runs or
        /// fails.
        /// </summary>
        [ImportMany(typeof(IFormManageCompose))]
        public IEnumerable<ExportFactory<IFormManageCompose, IDictionary<string, object>>> ext_FormPartLists { get; set; }

        public AddInFormParts()
        {

        }

        /// <summary>
        /// 加载部件
        /// </summary>
        public AddInFormParts(string[] Catalogs, 
                              Dictionary<string,string> systemConfig,
                              Dictionary<string,string> loginUser,
                              Dictionary<string,Hashtable> languages,
                              ActionReturnEventArgs getExpiryDateDog
                              )
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                foreach (var item in Catalogs)
                {
                    // Folder names are appended directly to the base directory, and missing
                    // folders are skipped rather than failing the load.
                    if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + item))
                    {
                        catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + item, "*.exe"));
                    }
                }

                CompositionContainer container = new CompositionContainer(catalog);

                // These values must be registered before `ComposeParts`, or parts importing these
                // contract names cannot be satisfied.
                container.ComposeExportedValue("SystemConfig", systemConfig);
                container.ComposeExportedValue("LoginUser", loginUser);
                container.ComposeExportedValue("Languages", languages);
                container.ComposeExportedValue("GetExpiryDateDog", getExpiryDateDog);

                container.ComposeParts(this);
            }
            catch (Exception ex)
            {

                // Any failure, including a null `Catalogs` array, is logged and swallowed, leaving
                // the object with no parts.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.插件加载错误信息_10);
            }
        }
    }
}
