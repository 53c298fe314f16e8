namespace Alpha.ProcesoGO
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lstPasos = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lstPasos
            // 
            this.lstPasos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstPasos.Name = "lstPasos";
            this.lstPasos.TabIndex = 0;
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.lstPasos);
            this.Name = "frmMain";
            this.Text = "Alpha.ProcesoGO - BackupsServers";
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListBox lstPasos;
    }
}
