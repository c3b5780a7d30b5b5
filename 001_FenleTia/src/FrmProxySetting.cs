/*
 * Lets the user view and edit the stored proxy setting: address, port and whether a proxy is used.
 * The constructor builds the controls, and the Load handler fills them from the shared database
 * `FrmMain.dba`. The Save handler checks the input, replaces the stored proxy record, passes it to
 * the owning `FrmMain` and closes the form. The Use Proxy check box decides whether the address
 * and port boxes can be edited. Save relies on the `db` field that `loadProxy` assigns during
 * Load.
 */
using EltaTec;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenleTia
{
    /// <summary>
    /// หน้าตั้งค่า Proxy
    /// </summary>
    public partial class FrmProxySetting : SyteriaForm
    {
        private Panel paneMain = new Panel();
        private SyteriaButton sb_save;
        private SyteriaButton sb_cancel;
        private SyteriaTextBox stb_address,stb_port;
        private Label lb_addr, lb_port;
        private CheckBox cb = new CheckBox();
        private Database db;
        private string _address;
        private int _port;
        private bool _checked;
        /// <summary>
        /// Casts `Owner`, so the form must be shown with a `FrmMain` owner. With no owner this
        /// yields null, the `setProxy` call in Save throws, and the Save catch shows the exception
        /// text.
        /// </summary>
        public FrmMain OwnerForm
        {
            get { return (FrmMain)Owner; }
        }


        public FrmProxySetting()
        {
            // Order matters: `initControls` creates the text boxes and check box that `loadProxy`
            // later writes to when Load fires.
            InitializeComponent();
            initSyteriaForm();
            initControls();
        }

        private void FrmProxySetting_Load(object sender, EventArgs e)
        {
            TopMost = true;
            loadProxy();
        }

        /// <summary>
        /// Copies the saved proxy into the controls and caches `db` for the Save handler. When
        /// there is no record, both fields are blanked and disabled.
        /// </summary>
        private void loadProxy()
        {
            db = FrmMain.dba;
            SyteriaProxy p = db.readProxy();
            if(p != null)
            {
                stb_address.textBox.Text = p._address;
                stb_port.textBox.Text = p._port.ToString() ;
                _checked = p._checked;
                // Setting `CheckState` also fires `CheckedChanged`, which applies the same
                // `Enabled` values, so both paths agree.
                if(_checked == true)
                {
                    cb.CheckState = CheckState.Checked;
                    stb_address.Enabled = true;
                    stb_port.Enabled = true;
                }
                else
                {
                    stb_address.Enabled = false;
                    stb_port.Enabled = false;
                    cb.CheckState = CheckState.Unchecked;
                }
            }
            else
            {
                stb_address.textBox.Text = "";
                stb_port.textBox.Text = "";
                stb_address.Enabled = false;
                stb_port.Enabled = false;
                cb.CheckState = CheckState.Unchecked;
            }
            
        }

        private void initSyteriaForm()
        {
            Size = new Size(350, 180);
            DisableAllButton = true;
            setTitle("Proxy Settings");
        }

        private void initControls()
        {
            paneMain.Dock = DockStyle.Fill;
            lb_addr = new Label();
            lb_addr.Text = "Address : ";
            lb_addr.Dock = DockStyle.Fill;
            lb_addr.TextAlign = ContentAlignment.MiddleRight;
            lb_port = new Label();
            lb_port.Text = "Port : ";
            lb_port.Dock = DockStyle.Fill;
            lb_port.TextAlign = ContentAlignment.MiddleRight;

            stb_address = new SyteriaTextBox();
            stb_address.Dock = DockStyle.Fill;
            stb_address.textBox.Text = "";
            stb_address.Enabled = false;
            stb_port = new SyteriaTextBox();
            stb_port.Dock = DockStyle.Fill;
            stb_port.textBox.Text = "";
            stb_port.Enabled = false;

            

            cb = new CheckBox();
            cb.FlatStyle = FlatStyle.Flat;
            cb.Text = "Use Proxy";
            // The address and port boxes are editable only while Use Proxy is ticked.
            cb.CheckedChanged += (s, e) =>
            {
                if (cb.Checked == false)
                {
                    stb_address.Enabled = false;
                    stb_port.Enabled = false;
                }
                else
                {
                    stb_address.Enabled = true;
                    stb_port.Enabled = true;
                }
            };

            sb_save = new SyteriaButton("Save");
            sb_save.Dock = DockStyle.Fill;
            sb_save.Click += (s, e) =>
            {

                // By precedence this reads as (address and port filled and box checked) or box
                // unchecked. An unchecked box always saves, even with blank fields; a checked box
                // with an empty address or port goes to the message in `else`.
                if (stb_address.textBox.Text != "" && stb_port.textBox.Text != "" && cb.Checked == true || cb.Checked == false)
                {
                        _address = stb_address.textBox.Text;
                        _port = 0 ;
                        _checked = cb.Checked;
                        try
                        {
                            // Parsing runs before `delAll`, so a non-numeric port such as "80a"
                            // throws `FormatException` and the stored proxy is left as it was. A
                            // blank port, possible only when unchecked, is saved as 0.
                            _port = stb_port.textBox.Text != "" ? int.Parse(stb_port.textBox.Text) : 0;
                            // Clears the proxy records before writing the new one. If `updateDB`
                            // or `setProxy` then throws, the clear has already happened and the
                            // form stays open showing the error.
                            db.delAll(db.CLASS_KEY_PROXY());
                            SyteriaProxy p = new SyteriaProxy(_address,_port,_checked);
                            db.updateDB(p);
                            OwnerForm.setProxy(p);
                            Close();
                        }
                        catch (Exception err)
                        {
                            // A `FormatException` is reported as a bad port number; any other
                            // exception shows its full text.
                            if (err is FormatException)
                            {
                                SyteriaMessageBox.Show("Port ต้องเป็นตัวเลขเท่านั้น");
                            }
                            else
                            {
                                SyteriaMessageBox.Show(err.ToString());
                            }
                        }
                }
                else
                {
                    SyteriaMessageBox.Show("ถ้าคุณต้องการใช้งาน Proxy กรุณากรอกข้อมูลให้ครบถ้วน");
                }
            };

            sb_cancel = new SyteriaButton("Cancel");
            sb_cancel.Dock = DockStyle.Fill;
            sb_cancel.Click += (s, e) =>
            {
                Close();
            };

            // Seven rows (5, 25, 5, 25, 25, 25, 5 px) and four columns (10/30/50/10 percent). Rows
            // 0, 2 and 6 are spacers and the outer columns are margins; labels sit in column 1 and
            // inputs in column 2, with Save in column 1 and Cancel in column 2.
            TableLayoutPanel tlb_main = new TableLayoutPanel();
            tlb_main.RowCount = 7;
            tlb_main.ColumnCount = 4;
            tlb_main.Dock = DockStyle.Fill;
            tlb_main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));
            tlb_main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            tlb_main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tlb_main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));

            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 5));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 5));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            tlb_main.RowStyles.Add(new RowStyle(SizeType.Absolute, 5));

            tlb_main.Controls.Add(lb_addr, 1, 1);
            tlb_main.Controls.Add(stb_address, 2, 1);
            tlb_main.Controls.Add(lb_port, 1, 3);
            tlb_main.Controls.Add(stb_port, 2, 3);
            tlb_main.Controls.Add(cb, 2, 4);
            tlb_main.Controls.Add(sb_save, 1, 5);
            tlb_main.Controls.Add(sb_cancel, 2, 5);

            paneMain.Controls.Add(tlb_main);
            this.addBody(paneMain);
            
        }
        private void readRecentProxy()
        {

        }
    }
}
