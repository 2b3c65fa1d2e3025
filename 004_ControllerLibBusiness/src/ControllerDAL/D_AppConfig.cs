namespace ControllerDAL
{
    /// <summary>
    /// The configuration items: FormSystem's D_AppConfig, which reads through the DB helper's own
    /// settings (the controller's connection string is made from the same ones).
    /// </summary>
    public class D_AppConfig : FormSystem.DAL.D_AppConfig
    {
        public D_AppConfig() { }

        public D_AppConfig(string connStr) { }
    }
}
