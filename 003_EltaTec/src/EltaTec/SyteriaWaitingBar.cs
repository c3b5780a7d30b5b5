/*
 * Provides a PictureBox that shows a bundled image stretched over a white background. A Waiting
 * flag is stored and can be read or set through its property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EltaTec
{
    //syteria EventHandler
    public delegate void ToggleChangedEventHandler(Object sender, EventArgs e);

    //waitingBar
    public class SyteriaWaitingBar : PictureBox
    {
        bool _isWaiting;
        
        public SyteriaWaitingBar()
        {
            InitializeComponent();
            initSyteriaCustomWaitingBar();
        }
        /// <summary>
        /// Registers with the given container before setup, so a null container throws.
        /// </summary>
        public SyteriaWaitingBar(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            initSyteriaCustomWaitingBar();
        }

        private void initSyteriaCustomWaitingBar()
        {
            BackColor = Color.White;
            Image = EltaTec.Properties.Resources.syteria_waiting_bar;

            SizeMode = PictureBoxSizeMode.StretchImage;
        }
        private void startWaiting()
        {
            _isWaiting = true;
        }
        /// <summary>
        /// Only reads and writes the flag; the getter and setter do not repaint or change the
        /// image.
        /// </summary>
        public Boolean Waiting
        {
            get { return _isWaiting; }
            set {
                _isWaiting = value;
            }
        }
        private void paintBar()
        {
        }
        /// <summary>
        /// Releases the designer component container only during explicit disposal, then lets
        /// PictureBox release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #region Code from generator
        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
	}
}
