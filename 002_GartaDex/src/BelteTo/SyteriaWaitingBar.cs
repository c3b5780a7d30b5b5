/*
 * A PictureBox that shows the project's waiting-bar resource image, stretched over a white
 * background, and keeps a waiting flag that callers can set and read through the Waiting property.
 */
using System.Windows.Forms;
using System.Drawing;
using GartaDex.Properties;
using System.ComponentModel;

namespace BelteTo
{
   public class SyteriaWaitingBar : PictureBox
    {
        private bool _isWaiting = false;
       private System.ComponentModel.IContainer components;
       public SyteriaWaitingBar() : base()
       {
          
           InitializeComponent();
           initSyteriaCustomWaitingBar();
       }
       public SyteriaWaitingBar(IContainer container)
       {
           // Registering with the container lets the container dispose this control along with its
           // other components.
           container.Add(this);

           InitializeComponent();
           initSyteriaCustomWaitingBar();


       }

       private void initSyteriaCustomWaitingBar()
       {
           BackColor = Color.White;
           Image = Resources.syteria_waiting_bar;
           // StretchImage scales the resource to the control's current bounds, so the bar fills
           // any size given to it.
           SizeMode = PictureBoxSizeMode.StretchImage;
       }

       private void startWaiting()
       {
           _isWaiting = true;
       }

       public bool Waiting
       {
           get { return _isWaiting; }
           set
           {
               // Only the flag is stored; setting it does not repaint or change the image.
               _isWaiting = value;
           }
       }



        private void paintBar()
        {
        }

        /// <summary>
        /// The components container is created in InitializeComponent, which every constructor
        /// calls.
        /// </summary>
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

            this.components = new System.ComponentModel.Container();

        }

    }
}
