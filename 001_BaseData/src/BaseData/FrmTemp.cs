/*
 * Builds an 800 by 450 form and, outside design mode, copies its rdServer, rhdb14 and rhdb15
 * values and the app settings for machine, function and language onto Veltevex.
 */
using FormSystem.Common;
using ComponentParts;
using System;
using System.Configuration;
using System.Windows.Forms;

namespace BaseData
{
    public class FrmTemp : IFrmTemp
    {
        private System.ComponentModel.IContainer components = null;

        public FrmTemp()
        {
            InitializeComponent();

            if (Veltevex.IsDesignMode()) return;

            try
            {
                Veltevex.rdServer = rdServer;
                Veltevex.rhdb14 = rhdb14;
                Veltevex.rhdb15 = rhdb15;
                // A missing key makes ToString throw, and non-numeric MachineType or FunctionType
                // text makes Convert.ToInt32 throw.
                Veltevex.MachineID = ConfigurationManager.AppSettings["MachineID"].ToString();
                Veltevex.MachineType = Convert.ToInt32(ConfigurationManager.AppSettings["MachineType"].ToString());
                Veltevex.FunctionType = Convert.ToInt32(ConfigurationManager.AppSettings["FunctionType"].ToString());
                // A non-blank language already set is kept; otherwise FrmLanguage wins, and the
                // Language setting is read only when FrmLanguage is null.
                if (string.IsNullOrWhiteSpace(Veltevex.Language)) Veltevex.Language = FrmLanguage ?? ConfigurationManager.AppSettings["Language"].ToString();
            }
            catch (Exception)
            {
                // Any failure above is replaced by this exception, whose message holds only the
                // application base directory.
                throw new Exception($"抛出错误地址：{AppDomain.CurrentDomain.BaseDirectory}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "FrmTemp";
            this.ResumeLayout(false);
        }
    }
}
