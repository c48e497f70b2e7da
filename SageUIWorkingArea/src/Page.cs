/*
 * Pairs a page name with a workspace that is always a MatrixWorkspace placed at the origin, and
 * passes panel adding, loading, running, resizing and link enabling on to it. Loaded and Resized
 * record whether Load and Resize have run since the workspace was built. Dispose clears both
 * flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal class Page
    {
        private string _Name;
        private IShellWorkspace _Workspace;
        private bool _Loaded;
        private bool _Resized;

        public Exception PageLoadingException = null;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public bool Loaded
        {
            get { return _Loaded; }
        }
        public bool Resized
        {
            get { return _Resized; }
        }
        public IShellWorkspace Workspace
        {
            get
            {
                return _Workspace;
            }
        }
        public UserControl Container
        {
            get
            {
                // Reads through to the current workspace, so after Clear it returns the new
                // workspace's control.
                return _Workspace.Container;
            }
        }

        public Page(string name)
        {
            Initialize(name);
        }

        /// <summary>
        /// Build the workspace associated with this page.
        /// </summary>
        private void Initialize(string name)
        {
            _Name = name;
            _Workspace = new MatrixWorkspace();

            _Workspace.Position(new Point(0, 0));
        }

        /// <summary>
        /// Add the panel to the current workspace. Return true if the workspace is able
        /// to accommodate the panel, false otherwise.
        /// </summary>
        public bool AddPanel(IWorkingAreaPanel panel)
        {
            return _Workspace.AddPanel(panel);
        }

        public void Load()
        {
            _Workspace.Load();
            _Loaded = true;
        }
        public void Run()
        {
            _Workspace.Run();
        }
        /// <summary>
        /// Disposes the old workspace before building a fresh empty one under the same name, so
        /// Loaded and Resized read false until Load and Resize run again.
        /// </summary>
        public void Clear()
        {
            Dispose();
            Initialize(_Name);
        }
        public void Dispose()
        {
            _Workspace.Dispose();
            _Loaded = false;
            _Resized = false;
        }

        public void Resize(Size pageSize)
        {
            _Workspace.Resize(pageSize);
            _Resized = true;
        }

        /// <summary>
        /// The cast holds because Initialize only ever creates a MatrixWorkspace.
        /// </summary>
        public void EnableLink(string commandId, bool enable)
        {
            ((MatrixWorkspace)_Workspace).EnableLink(commandId, enable);
        }
        public void EnableAllLinks(bool enable)
        {
            ((MatrixWorkspace)_Workspace).EnableAllLinks(enable);
        }
    }
}
