/*
 * A COM-registrable UserControl that hosts a MatrixWorkspacePreview. It forwards Shell,
 * LoadPreview and Run to the workspace and resizes the workspace whenever the control is resized.
 * The registration functions mark the class as a control and record the assembly location under
 * InprocServer32.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

namespace Sage.UI.WorkingArea
{
	[Guid("16C7E41B-961C-331B-8711-0C7C68DB0991")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ProgId("Sage_UI_WorkingArea.PreviewContainer")]
	public class PreviewContainer : UserControl
	{
		private MatrixWorkspacePreview _Workspace;
		internal MatrixWorkspacePreview Workspace { get { return _Workspace; } }

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The public constructor creates a workspace bound to this control, while the internal one
		/// wraps an existing workspace.
		/// </summary>
		public PreviewContainer()
		{
			_Workspace = new MatrixWorkspacePreview(this);
			InitializeComponent();
		}

		internal PreviewContainer(MatrixWorkspacePreview workspace)
		{
			_Workspace = workspace;
			InitializeComponent();
		}

		public void Run()
		{
			_Workspace.Resize(this.Size);
			_Workspace.Run();
		}
		
		public IShell Shell
		{
			get
			{
				return _Workspace.Shell;
			}
			set
			{
				_Workspace.Shell = value;
			}
		}

		public void LoadPreview(String workingAreaConfiguration)
		{
			_Workspace.LoadPreview(workingAreaConfiguration);
		}

		/// <summary>
		/// This hides Component.Dispose rather than overriding it, so the workspace is disposed
		/// only when Dispose is called through a PreviewContainer reference. The Dispose(bool)
		/// override does not touch it.
		/// </summary>
		public new void Dispose()
		{
			_Workspace.Dispose();
			base.Dispose();
		}
		
		private void WorkspacePreviewContainer_Resize(object sender, EventArgs e)
		{
			_Workspace.Resize(this.Size);
		}

		#region COM Registration
		[ComRegisterFunction()]
		public static void RegisterClass( String key )
		{
			// The key arrives as a full path, and removing the HKEY_CLASSES_ROOT\ prefix makes it
			// relative to Registry.ClassesRoot. The Control subkey is created empty.
			StringBuilder k = new StringBuilder(key);
			k.Replace(@"HKEY_CLASSES_ROOT\", "");
			RegistryKey rk = Registry.ClassesRoot.OpenSubKey(k.ToString(),true);
			RegistryKey ctrl = rk.CreateSubKey("Control");
			ctrl.Close();
			RegistryKey inprocServer32 = rk.OpenSubKey("InprocServer32", true);
            inprocServer32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
			inprocServer32.Close();
			rk.Close();
		}
		
		[ComUnregisterFunction()]
		public static void UnregisterClass( String key )
		{
			StringBuilder k = new StringBuilder(key);
			k.Replace(@"HKEY_CLASSES_ROOT\", "");
			RegistryKey rk = Registry.ClassesRoot.OpenSubKey(k.ToString(),true);
            rk.DeleteSubKey("Control", false);
			RegistryKey inprocServer32 = rk.OpenSubKey("InprocServer32", true);
			rk.DeleteSubKey("CodeBase", false);
			rk.Close();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Name = "PreviewContainer";
			this.Size = new System.Drawing.Size(458, 328);
			this.Resize += new System.EventHandler(this.WorkspacePreviewContainer_Resize);
			this.ResumeLayout(false);
		}

	}

}
