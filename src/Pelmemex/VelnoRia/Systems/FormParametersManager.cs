/*
 * A blank, resizable tool-window form with no controls of its own. Its constructor only runs the
 * designer setup, which fixes the client size and caption.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.Systems
{
	/// <summary>
	/// Summary description for FormParametersManager.
	/// </summary>
	public class FormParametersManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormParametersManager()
		{	    
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
	    }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is never assigned in this class, so it stays null and disposal only
			// reaches the base form.
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // FormParametersManager
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FormParametersManager";
            this.Text = "FormParametersManager";
            this.ResumeLayout(false);
		}
		#endregion
	} 
}
