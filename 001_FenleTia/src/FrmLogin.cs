/*
 * Shows a login window where the user picks a library from a list downloaded from a web endpoint,
 * then checks the username and password either against a remote login URL or against User records
 * kept in the shared Database. initUniList downloads the list on a worker thread and pumps the
 * message loop until that thread ends. loginChk runs the login on a second worker thread and sends
 * UI changes back through BeginInvoke. On success the form stores the user in lu, records the
 * online flag and closes itself, and callers read the outcome through getLirtUser, getUni and
 * getOnlineStatus.
 */
using Db4objects.Db4o;
using Newtonsoft.Json.Linq;
using EltaTec;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading;


namespace FenleTia {
	/// <summary>
	/// The form's Owner must be a FrmMain, because the proxy settings, the proxy dialog and the
	/// shared database all come from that class.
	/// </summary>
	public class FrmLogin : SyteriaForm {

		/// <summary>
		/// JSON endpoint that initUniList downloads the library list from; it is fetched through
		/// the owner's proxy first and then without one.
		/// </summary>
		public static string URL_GET_UNI = "http://203.0.113.10/evnebex_api/get_uni.php";
		public static string default_cbb_text = "Choose Library Here";
		/// <summary>
		/// Key names read from each object in the "result" array of the library-list reply; each
		/// one fills the matching field of a Uni.
		/// </summary>
		public static string TAG_UNI_NAME = "uni_name";
		public static string TAG_UNI_ID = "uni_id";
		public static string TAG_UNI_SNAME = "uni_sname";
        public static string TAG_UNI_LINK = "uni_link";
        public static string TAG_UNI_T4_ID = "t4_id";
		/// <summary>
		/// Casts Owner on every access, so this throws InvalidCastException when the owner is not a
		/// FrmMain and returns null when there is no owner.
		/// </summary>
		public FrmMain OwnerForm {
			get { return (FrmMain)Owner; }
		}
        private Panel pane_main;
		private Panel pn_head;
        private Label lb_head;
        private Panel pn_body;
        private SyteriaTextBox tb_body_user;
        private SyteriaTextBox tb_body_password;
        private Label lb_body_user;
        private Label lb_body_password;
        private SyteriaButton bt_login;
        private SyteriaButton bt_cancel;
        private Size form_size = new System.Drawing.Size(500, 280);
		private CheckBox chk_remember;
		private CheckBox chk_offline;
		/// <summary>
		/// This is the same static instance FrmMain uses. The login paths close its dba container,
		/// so an attempt that ends in loginSuccess or in an error leaves that container closed.
		/// </summary>
		private Database db = FrmMain.dba;
		/// <summary>
		/// Logged-in user. It is null until a login succeeds and is returned by getLirtUser.
		/// </summary>
		private User lu = null;
		public static string owner_username = "";
		/// <summary>
		/// Static, so every FrmLogin instance shares it. It starts unsignalled, the online login
		/// path sets it, and nothing in this class resets it, so it stays signalled after the first
		/// online attempt.
		/// </summary>
		private static ManualResetEvent _manualReset = new ManualResetEvent(false);
		private ComboBox cbb_choose_uni;
		private SyteriaWaitingBar pb;
		/// <summary>
		/// Library list used by the name/id lookup helpers. It holds the server's entries, or only
		/// the recent user's library when offline, and it is null when the server answered with a
		/// false status or an empty object.
		/// </summary>
		private List<Uni> lun;
		/// <summary>
		/// Assigned only when an online attempt falls back to a matching local record; it stays
		/// null after a server-confirmed login and after an offline-mode login.
		/// </summary>
		private Uni uni_;
		private SyteriaButton ll_regis = new SyteriaButton();
		private SyteriaButton ll_proxysetting = new SyteriaButton();
		/// <summary>
		/// Set inside loginSuccess's UI-thread delegate: true only for a login the server
		/// confirmed.
		/// </summary>
		private bool _online = false;
		private IContainer components = null;
		/// <summary>
		/// The order matters: InitializeComponent sets the base form properties, initForm then
		/// overrides the size and window behaviour, and initControls builds the layout. Any
		/// exception is shown in a message box rather than rethrown, so the form can open only
		/// partly built.
		/// </summary>
		public FrmLogin() {
			try {
				InitializeComponent();
				initForm();
				initControls();
			} catch (Exception e) {

				SyteriaMessageBox.Show(e.ToString());
			}
		}
		private void FrmLogin_Load(object sender, EventArgs e) {
		}
		/// <summary>
		/// Copies the stored RecentUser into both text boxes and returns true only when a record
		/// exists. A read failure is treated the same as no record. loginChk stores only the user
		/// name in RecentUser and never assigns its password.
		/// </summary>
		public bool chkRecentUser() {
			try {
				RecentUser ru = db.readRecent();
				if (ru != null) {
					tb_body_user.textBox.Text = ru.user;
					tb_body_password.textBox.Text = ru.password;
					return true;
				}
				return false;
			} catch (Exception) {
				return false;
			}
		}
		/// <summary>
		/// Resets the combo box to the placeholder and starts the download thread. It then blocks
		/// its caller in a loop that sleeps 10 ms and calls DoEvents until the thread ends, so the
		/// window keeps repainting while the method still waits for the fetch and parse. UI updates
		/// that the thread queues with BeginInvoke run during those DoEvents calls.
		/// </summary>
		private void initUniList() {
			cbb_choose_uni.Items.Clear();
			cbb_choose_uni.Items.Add(default_cbb_text);
			Thread thread = new Thread(() => {
				String url = URL_GET_UNI;
				WebClient client = new WebClient();
                client.Proxy = OwnerForm.getProxy();
				String result = "";
                // When no connection is detected, result stays empty and control goes to the
                // offline branch further down, which uses only the stored RecentUser.
                if (SyteriaFucntion.hasInternetConnection()) {

                    client.DownloadStringCompleted += (s, e) => {
                        this.BeginInvoke((MethodInvoker)delegate {
                            if (!e.Cancelled && e.Error == null) { }
                        });
                    };    
                    try {
                        result = client.DownloadString(url);
                    } catch (Exception) {
					   SyteriaProxy proxy = new SyteriaProxy(OwnerForm.PROXY_ADDRESS, OwnerForm.PROXY_PORT, false);
                        OwnerForm.setProxy(proxy);
                        db.delAll(db.CLASS_KEY_PROXY());
                        db.updateDB(proxy);
						client.Proxy = null;
						try {
                            result = client.DownloadString(url);
                        } catch (Exception) {
                        result = "";
                        }
                    }
                }
				if (!String.IsNullOrEmpty(result)) {
                    JObject jsonObj = JObject.Parse(result);
                    if (jsonObj.Count > 0) {
                        // The status is read as a string before conversion. Convert.ToBoolean
                        // accepts "true" or "false" in any letter case and returns false for a
                        // missing (null) value, so a reply without a status counts as a failure.
                        Boolean status = Convert.ToBoolean((string)jsonObj["status"]);
                        if (status) {
                            // Each element of "result" becomes one Uni in list order; a key
                            // missing from an element leaves that field null.
                            JArray resultDetails = (JArray)jsonObj["result"];
                            lun = new List<Uni>();
                            int l = resultDetails.Count;
                            for (int i = 0; i < l; i++) {
                                Uni ud = new Uni();
                                JObject uni_details = (JObject)resultDetails[i];
                                ud.UNI_ID = (string)uni_details[TAG_UNI_ID];
                                ud.UNI_NAME = (string)uni_details[TAG_UNI_NAME];
                                ud.UNI_SNAME = (string)uni_details[TAG_UNI_SNAME];
                                ud.UNI_LINK = (string)uni_details[TAG_UNI_LINK];
                                ud.T4_ID = (string)uni_details[TAG_UNI_T4_ID];
                                lun.Add(ud);
                            }
							// Combo box changes must run on the UI thread, so they are bundled
							// here and posted with BeginInvoke. After adding every name, the list
							// selects the recent user's library if a RecentUser exists, and
							// otherwise selects the placeholder.
							MethodInvoker mi = () => {
								if (lun != null) {
									foreach (Uni item in lun) {
										cbb_choose_uni.Items.Add(item.UNI_NAME);
									}
								}
								pb.Visible = false;
								this.Enabled = true;
								enableControls();
								RecentUser ru = db.readRecent();
								if (ru != null) {
                                    cbb_choose_uni.Text = ru.uni.UNI_NAME;
								} else {
									cbb_choose_uni.Text = default_cbb_text;
								}
							};
							this.BeginInvoke(mi);
						} else {
							// A false status clears lun, so every lookup helper returns an empty
							// string or null, and the form is re-enabled with only the placeholder
							// in the list.
							lun = null;

							pb.Visible = false;
							this.Enabled = true;
							enableControls();
                        }
                    } else {
                        lun = null;
                        pb.Visible = false;
						this.Enabled = true;
						enableControls();
					}
			    } else {
					// With no download result, the only library offered is the one saved with the
					// recent user, and it becomes the single entry in lun. With no recent user,
					// only the placeholder remains. mi3 re-enables the form in both cases.
					MethodInvoker mi2 = null;
					RecentUser ru = db.readRecent();
					if (ru != null) {
						mi2 = () => {
							lun = new List<Uni>();
							lun.Add(ru.uni);
							cbb_choose_uni.Items.Add(ru.uni.UNI_NAME);
							cbb_choose_uni.Text = ru.uni.UNI_NAME;
						};
                        this.BeginInvoke(mi2);
                    }
					else {
						MethodInvoker mi1 = () => {
							// The placeholder was already added at the start of initUniList; this
							// check stops it from appearing twice.
							if (!cbb_choose_uni.Items.Contains(default_cbb_text))
								cbb_choose_uni.Items.Add(default_cbb_text);
							cbb_choose_uni.Text = default_cbb_text;
						};
						this.BeginInvoke(mi1);
					}
					MethodInvoker mi3 = () => {
						pb.Visible = false;
						this.Enabled = true;
						enableControls();
					};
					this.BeginInvoke(mi3);
				}


			});
			// A background thread does not keep the process alive if the application exits while
			// the download is still running.
			thread.IsBackground = true;
			thread.Start();
			disableControls();
			pb.Visible = true;
			while (thread.IsAlive) {
				Thread.Sleep(10);
				Application.DoEvents();
			}
		}
		private void initEvents() {
			bt_login.Click += (s, e) => { loginChk(); };
			bt_cancel.Click += (s, e1) => {
				// Asks for confirmation. Yes ends the whole application; No leaves the login
				// window open with nothing changed.
				DialogResult dr = SyteriaMessageBox.Show("กรุณายืนยันการปิดโปรแกรม", MessageBoxButtons.YesNo);
				if (dr == System.Windows.Forms.DialogResult.Yes) {
					Application.Exit();

				} else if (dr == System.Windows.Forms.DialogResult.No) {

				}
			};
			// Pressing Enter in either text box starts the same loginChk as the Login button.
			tb_body_password.textBox.KeyPress += (s, e) => {
				if (e.KeyChar == (char)Keys.Enter) {
					loginChk();
				}
			};

			tb_body_user.textBox.KeyPress += (s, e) => {
				if (e.KeyChar == (char)Keys.Enter) {
					loginChk();
				}
			};
        }
		/// <summary>
		/// Finds the short name for a display name by linear search with exact, case-sensitive
		/// Equals; the first match wins. It returns an empty string when lun is null, empty, or has
		/// no match. For example, with one entry named "A" whose short name is "a", "A" gives "a"
		/// and "B" gives "".
		/// </summary>
		private String getUniSnameFromUniName(String uni_name) {
			if (lun != null) {
				if (lun.Count > 0) {
					foreach (Uni item in lun) {
						// An entry whose UNI_NAME is null makes Equals throw
						// NullReferenceException here; the same applies to the matching line in
						// the other helpers.
						if (item.UNI_NAME.Equals(uni_name)) {
							return item.UNI_SNAME;
						}
					}
					return "";
				} else {
					return "";
				}
			} else {
				return "";
			}
		}
		/// <summary>
		/// Same search as above, but keyed on UNI_ID and returning the display name, or an empty
		/// string when nothing is found.
		/// </summary>
		private String getUniNameFromUniId(String uni_id) {
			if (lun != null) {
				if (lun.Count > 0) {
					foreach (Uni item in lun) {
						if (item.UNI_ID.Equals(uni_id)) {
							return item.UNI_NAME;
						}
					}
					return "";
				} else {
					return "";
				}
			} else {
				return "";
			}
		}
		/// <summary>
		/// Returns the first Uni whose display name matches exactly, or null when lun is null,
		/// empty or has no match.
		/// </summary>
		private Uni getUniFromUniName(String uni_name) {
			if (lun != null) {
				if (lun.Count > 0) {
					foreach (Uni item in lun) {
						if (item.UNI_NAME.Equals(uni_name)) {
							return item;
						}
					}
					return null;
				} else {
					return null;
				}
			} else {
				return null;
			}
		}
		/// <summary>
		/// Returns the first Uni whose short name matches exactly, or null when there is no list or
		/// no match.
		/// </summary>
		private Uni getUniFromUniSname(String uni_sname) {
			if (lun != null) {
				if (lun.Count > 0) {
					foreach (Uni item in lun) {
						if (item.UNI_SNAME.Equals(uni_sname)) {
							return item;
						}
					}
					return null;
				} else {
					return null;
				}
			} else {
				return null;
			}
		}
		/// <summary>
		/// Returns the id of the first Uni with that display name, or an empty string when nothing
		/// is found.
		/// </summary>
		private String getUniIdFromUniName(String uni_name) {
			if (lun != null) {
				if (lun.Count > 0) {
					foreach (Uni item in lun) {
						if (item.UNI_NAME.Equals(uni_name)) {
							return item.UNI_ID;
						}
					}
					return "";
				} else {
					return "";
				}
			} else {
				return "";
			}
		}
		/// <summary>
		/// Checks that both fields are filled, then runs the login on a new thread while the
		/// controls are disabled and the waiting bar is shown. Online mode asks the server and
		/// falls back to the local record; offline mode uses only the local record. Each outcome
		/// either calls loginSuccess or posts a delegate that re-enables the form.
		/// </summary>
		private void loginChk() {
            bt_login.Focus();
            // An empty user name or password shows a message and starts no thread.
            if (tb_body_password.textBox.Text.Equals("") || tb_body_user.textBox.Text.Equals("")) {
                SyteriaMessageBox.Show("Invalid Input");
            } else {
                // The worker thread reads the fields as they were at the click, not the controls.
                String username = tb_body_user.textBox.Text, password = tb_body_password.textBox.Text;
                Boolean remember = chk_remember.Checked, offline = chk_offline.Checked;
                // Unlike the thread in initUniList, this one is not marked as a background thread.
                Thread thread = new Thread(new ThreadStart(() => {
                    try {
                        // Remember removes every stored RecentUser and saves one holding only the
                        // user name; without it, all stored RecentUser records are removed.
                        // chk_remember starts checked and disabled, and enableControls never
                        // enables it.
                        if (remember) {
                            db.delAll(db.CLASS_KEY_RECENT());
                            RecentUser ru = new RecentUser();
                            ru.user = username;
                            db.updateDB(ru);
                        } else {
                            db.delAll(db.CLASS_KEY_RECENT());
                        }
                    } catch (Exception) {
                        this.BeginInvoke((MethodInvoker)delegate {
                        pb.Visible = false;
                        this.Enabled = true;
                        enableControls();
                        });
                    } finally {
                    }
                    if (!offline) {


                        // Builds the login URL with the escaped credentials in the query string;
                        // see createUrlLib for the parameter names.
                        String url = createUrlLib(username, password);

                        WebClient client = new WebClient();
                        client.Proxy = OwnerForm.getProxy();
                        String result = "";
                        try {
                            result = client.DownloadString(url);
                        } catch (Exception) {
                            // A proxy whose host is empty and whose port is 0 gets one message,
                            // and any other proxy gets a different one. In both cases the proxy is
                            // then replaced and the request retried without it, as in initUniList.
                            WebProxy wp = (WebProxy)client.Proxy; 
                            if (wp != null) {
							if (wp.Address.Port == 0 && wp.Address.Host.Equals(""))
                                {
                                    SyteriaMessageBox.Show("ไม่สามารถเชื่อมต่อกับเซิฟเวอร์ได้");

                                }
                                else
                                {
                                    SyteriaMessageBox.Show("ตรวพบการใช้งาน Proxy\nแต่พบข้อผิดพลาด \nจะทำการยกเลิก Proxy");
                                }
                            }

                            SyteriaProxy proxy = new SyteriaProxy(OwnerForm.PROXY_ADDRESS, OwnerForm.PROXY_PORT, false);
                            OwnerForm.setProxy(proxy);
                            db.delAll(db.CLASS_KEY_PROXY());
                            db.updateDB(proxy);
                            client.Proxy = null;
                            try {

                                result = client.DownloadString(url);
                            } catch (Exception) {
                                result = "";
                            }

                        }
                        client.Dispose();

                        try {
                        // A true status turns the first element of "result" into lu, using the
                        // typed credentials plus the email, names and id from the reply. A false
                        // status or an empty object sets lu to null, which sends control to the
                        // local-record fallback below.
                        if (!String.IsNullOrEmpty(result)) {
                            JObject jsonObj = JObject.Parse(result);
                            if (jsonObj.Count > 0) {
                                Boolean status = Convert.ToBoolean((string)jsonObj["status"]);
                                if (status) {
                                    JArray resultDetails = (JArray)jsonObj["result"];
                                    // A true status with an empty "result" array throws
                                    // ArgumentOutOfRangeException here, which the catch below
                                    // handles.
                                    JObject d = (JObject)resultDetails[0];
                                    lu = new User(username, password);
                                    lu.email = (string)d["user_email"];
                                    lu.firstname = (string)d["user_name"];
                                    lu.lastname = (string)d["user_lastname"];
                                    lu.id = (string)d["user_id"];
                                } else {
                                    lu = null;
                                }
                            } else {
                                lu = null;
                            }
                        }

                            // After the server confirms the login, the local copy is synced. An
                            // unknown user is stored as lu. A stored user whose email or password
                            // differs is deleted and saved again with the new values. An unchanged
                            // record is left as it is.
                            if (lu != null) {
                                User user = db.readDB(new User(lu.username, lu.password));
                                if (user == null) {
                                    db.updateDB(lu);
                                } else {
                                    if (!user.email.Equals(lu.email) || !user.password.Equals(lu.password)) {
                                        // The item list is saved before delLU so that the re-saved
                                        // record keeps the user's items.
                                        List<Item> it = user.items;
                                        db.delLU(lu);
                                        user.email = lu.email;
                                        user.password = lu.password;
                                        user.items = it;
                                        db.updateDB(user);
                                    }
                                }
                                loginSuccess(db.dba, true);
                            } else
                            {
                                // When the server did not confirm the login, the stored record
                                // must match both the user name and the password exactly. The
                                // login then succeeds with the stored user and its library, but
                                // the online flag stays false.
                                User user = db.readDB(new User(username, password));
                                if (user != null)
                                {
                                    if (user.username.Equals(username) && user.password.Equals(password))
                                    {
                                        lu = user;
                                        uni_ = lu.uni;
                                        loginSuccess(db.dba,false);
                                    } else
                                    {
                                        this.BeginInvoke((MethodInvoker)delegate {
                                        pb.Visible = false;
                                        this.Enabled = true;
                                        enableControls();

                                        SyteriaMessageBox.Show("ไม่สามารถ Login ได้ ");
                                        });
                                    }
                                }
                                else
                                {
                                    this.BeginInvoke((MethodInvoker)delegate { 
                                    pb.Visible = false;
                                    this.Enabled = true;
                                    enableControls();

                                        SyteriaMessageBox.Show("ไม่สามารถ Login ได้ \n กรุณาลองใหม่");
                                    });
                                }
                            }
                                

                            }
                            catch (Exception ex)
                            {
                            // Any parse or database exception re-enables the form and shows the
                            // exception text.
                            this.BeginInvoke((MethodInvoker)delegate {
                                pb.Visible = false;
                                this.Enabled = true;
                                enableControls();
                            });
                            SyteriaMessageBox.Show( ex.ToString());
                        }
                            finally
                        {
                            // This block runs on every path of the online branch, including
                            // success, so it always signals the event and closes the shared
                            // container.
                            _manualReset.Set();
                            db.dba.Close();
                        }
                        // The event was set in the finally block just above, so WaitOne normally
                        // returns true at once and the 10-second timeout branch does not run.
                        if (!_manualReset.WaitOne(TimeSpan.FromSeconds(10))) {
                            this.BeginInvoke((MethodInvoker)delegate {
                                try {
                                    pb.Visible = false;
                                    this.Enabled = true;
                                    enableControls();
                                    _manualReset.Set();
                                } catch (Exception) {
									
								}
								_manualReset.Set();
							});
                        }
                    } else {
                        // Offline mode checks only the stored record. On a match, lu becomes a
                        // copy holding the user name, password and email with an empty item list,
                        // uni_ is left unset, and the online flag stays false. The bracketed
                        // numbers tell a mismatch ([1]) apart from an exception ([2]).
                        try {
                            User user = db.readDB(new User(username, password));
                                if (user != null && user.username.Equals(username) && user.password.Equals(password)) {
                                    lu = new User(user.username, user.password);
                                    lu.email = user.email;
                                    lu.items = new List<Item>();
                                    loginSuccess(db.dba, false);
                                } else {
                                    this.BeginInvoke((MethodInvoker)delegate {
                                        pb.Visible = false;
                                        this.Enabled = true;
                                        enableControls();
                                        db.dba.Close();
                                        SyteriaMessageBox.Show("ไม่สามารถ Login ได้ [1]");
                                    });
                                }
                        } catch (Exception) {
							this.BeginInvoke((MethodInvoker)delegate {
								pb.Visible = false;
								this.Enabled = true;
								enableControls();
								db.dba.Close();
								SyteriaMessageBox.Show("ไม่สามารถ Login ได้ [2]");
							});
						}
                    }

                }));
                // The thread starts before the controls are disabled. Making pb visible fires its
                // VisibleChanged handler, which hides the button panel and the Register link.
                thread.Start();
                disableControls();
                pb.Visible = true;
            }
        }
		public void loginProcess() {

		}
		/// <summary>
		/// Runs on the UI thread: it records the online flag, closes the container passed in, drops
		/// TopMost so other windows can come to the front, and closes the form.
		/// </summary>
		private void loginSuccess(IObjectContainer dbaa,Boolean online) {
            this.BeginInvoke((MethodInvoker)delegate {
				_online = online;
				dbaa.Close();
				this.TopMost = false;
				this.Close();
			});
		}
		public User getLirtUser() {
			return lu;
		}
		/// <summary>
		/// Null unless an online attempt fell back to a matching local record.
		/// </summary>
		public Uni getUni() {
			return uni_;
		}
		public Boolean getOnlineStatus() {
			return _online;
		}
        /// <summary>
        /// Gives the window a fixed 500x280 size, which replaces the client size set in
        /// InitializeComponent. It removes drag, maximize, minimize and close, hides the taskbar
        /// entry and keeps the window on top, so the window closes only through a login or the Exit
        /// button.
        /// </summary>
        private void initForm() {
            this.setTitle("Login");
            this.EnableDrag = false;
            this.EnableMaximize = false;
            this.EnableMinimize = false;
            this.EnableCloseButton = false;
            this.ShowInTaskbar = false;
			this.Size = form_size;
			this.TopMost = true;
        }
		/// <summary>
		/// These two methods are not exact opposites. Disable leaves the Proxy Setting button
		/// enabled, and enable never touches the Remember checkbox, which therefore stays disabled
		/// after construction.
		/// </summary>
		public void disableControls() {
			cbb_choose_uni.Enabled = false;
			tb_body_password.Enabled = false;
			tb_body_user.Enabled = false;
			chk_remember.Enabled = false;
			chk_offline.Enabled = false;
			ll_regis.Enabled = false;
			bt_login.Enabled = false;
			bt_cancel.Enabled = false;
		}
		public void enableControls() {
			cbb_choose_uni.Enabled = true;
			tb_body_password.Enabled = true;
			tb_body_user.Enabled = true;
			chk_offline.Enabled = true;
			ll_regis.Enabled = true;
			ll_proxysetting.Enabled = true;
			bt_login.Enabled = true;
			bt_cancel.Enabled = true;
		}
		private String createUrlLib(String user, String pass) {
			String username = "user=";
			String url = Properties.Settings.Default.LibraryServer + "/evnebex_api/login_lib.php?";
			if (user.Contains('@')) {
				username = "email=";
			}
			url += username + Uri.EscapeDataString(user) + "&pass=" + Uri.EscapeDataString(pass);
			return url;
		}
		private String createUrl(String user, String pass) {
			String url = "http://store.example/evnebex_mobile/login.php?user=";
			url += Uri.EscapeDataString(user) + "&pass=" + Uri.EscapeDataString(pass);
			return url;
		}
		/// <summary>
		/// Builds the layout in a 4-column table (10/30/50/10 percent) with 11 fixed-height rows.
		/// Labels go in column 1 and inputs in column 2: user in row 2, password in row 4, the
		/// checkboxes in rows 6 and 7, the buttons in row 9 and the links in row 10. Event wiring
		/// is put off until Shown.
		/// </summary>
		private void initControls() {
			pane_main = new System.Windows.Forms.Panel();
			pane_main.Width = this.Width;
			pane_main.Height = this.Height;
			pane_main.BorderStyle = BorderStyle.None;
			pane_main.Dock = DockStyle.Fill;

			pn_head = new Panel();
			pn_head.BackColor = Color.White;
			pn_head.Height = 30;
			pn_head.Width = pane_main.Width;
			pn_head.Dock = DockStyle.Top;

			lb_head = new System.Windows.Forms.Label();
			lb_head.Text = "Login Page";
			lb_head.ForeColor = Color.White;
			lb_head.Padding = new Padding(5);

			pn_body = new Panel();
			pn_body.BorderStyle = BorderStyle.None;
			pn_body.Dock = DockStyle.Fill;

			cbb_choose_uni = new ComboBox();
			cbb_choose_uni.FlatStyle = FlatStyle.Flat;
			cbb_choose_uni.DropDownStyle = ComboBoxStyle.DropDownList;
			cbb_choose_uni.Dock = DockStyle.Fill;

			tb_body_user = new SyteriaTextBox();
			tb_body_user.Text = "";
			tb_body_user.Dock = DockStyle.Fill;

			tb_body_password = new SyteriaTextBox();
			tb_body_password.Text = "";
			tb_body_password.Dock = DockStyle.Fill;
			tb_body_password.PasswordChar = '*';

			lb_body_user = new System.Windows.Forms.Label();
			lb_body_user.Text = "Username :";
			lb_body_user.Dock = DockStyle.Fill;
			lb_body_user.TextAlign = ContentAlignment.MiddleCenter;

			lb_body_password = new System.Windows.Forms.Label();
			lb_body_password.Text = "Password :";
			lb_body_password.Dock = DockStyle.Fill;
			lb_body_password.TextAlign = ContentAlignment.MiddleCenter;
			 
			bt_login = new SyteriaButton("Login");
			bt_login.Size = new System.Drawing.Size(80, 30);
			bt_login.Dock = DockStyle.Left;

			bt_cancel = new SyteriaButton("Exit");
			bt_cancel.Size = new System.Drawing.Size(80, 30);
			bt_cancel.Dock = DockStyle.Right;

			chk_remember = new CheckBox();
			chk_remember.FlatStyle = FlatStyle.Flat;
			chk_remember.Text = "Remember Username";
			chk_remember.AutoSize = true;
			chk_remember.Dock = DockStyle.Fill;
			// Checked and disabled, so every login attempt saves the user name unless other code
			// changes this box.
			chk_remember.Checked = true;
			chk_remember.Enabled = false;

			chk_offline = new CheckBox();
			chk_offline.FlatStyle = FlatStyle.Flat;
			chk_offline.Text = "Offline Mode";
			chk_offline.AutoSize = true;
			chk_offline.Dock = DockStyle.Fill;
			chk_offline.CheckedChanged += (s, e) => {

				if (chk_offline.Checked) {
					chk_offline.ForeColor = Color.Red;
				} else {
					chk_offline.ForeColor = Color.Black;
				}
			};

			pb = new SyteriaWaitingBar();
			pb.Size = new System.Drawing.Size(200, 30);
			pb.Dock = DockStyle.Fill;

			pb.Visible = false;
			pb.Location = new Point(bt_login.Location.X, bt_login.Location.Y);
			ll_regis.Text = "Register";
			// Opens the register page by passing its URL to explorer.exe, and drops TopMost so the
			// browser window can appear above the login form.
			ll_regis.Click += (s,e) => {
				String RegUrl = Properties.Settings.Default.LibraryServer + "/library/register";
				ProcessStartInfo sInfo = new ProcessStartInfo("explorer.exe", RegUrl);
				System.Diagnostics.Process.Start(sInfo);
				this.TopMost = false;
			};
			ll_regis.Dock = DockStyle.Fill;
			ll_regis.AutoSize = true;

			ll_proxysetting.Text = "Proxy Setting";
			ll_proxysetting.AutoSize = true;
			ll_proxysetting.Dock = DockStyle.Fill;
			ll_proxysetting.Click += (s, e) => {
				// Shows the shared proxy dialog modally, owned by the main form. Both initUniList
				// and loginChk read the proxy it sets through OwnerForm.getProxy.
				FrmMain.fps.ShowDialog(OwnerForm);
				
			};

			Panel pn_button = new Panel();
			pn_button.BorderStyle = BorderStyle.None;
			pn_button.BackColor = SyteriaColor.grey_bg;
			pn_button.Dock = DockStyle.Fill;
			pn_button.Controls.Add(bt_login);
			pn_button.Controls.Add(bt_cancel);

			// The waiting bar and the button panel share row 9, and this handler shows only one of
			// them at a time.
			pb.VisibleChanged += (s,e) => {
				if (pb.Visible) {
					pn_button.Visible = false;
					ll_regis.Visible = false;
				} else {
					pn_button.Visible = true;
					ll_regis.Visible = true;
					ll_proxysetting.Visible = true;
				}
			};

			TableLayoutPanel tpanel = new TableLayoutPanel();
			tpanel.ColumnCount = 4;
			tpanel.RowCount = 11;
			tpanel.Dock = DockStyle.Fill;

			
			tpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));
			tpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
			tpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			tpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));

			// The row heights add up to 209 pixels, and everything is placed in the rows from
			// index 2 onward.
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 17));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 17));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
			tpanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));

			tpanel.Controls.Add(tb_body_user, 2, 2);
			tpanel.Controls.Add(lb_body_user, 1, 2);
			tpanel.Controls.Add(lb_body_password, 1, 4);
			tpanel.Controls.Add(tb_body_password, 2, 4);
			tpanel.Controls.Add(chk_remember, 2, 6);
			tpanel.Controls.Add(chk_offline, 2, 7);
			tpanel.Controls.Add(pb, 0, 9);
			tpanel.Controls.Add(pn_button, 1, 9);
			tpanel.Controls.Add(ll_regis, 1, 10);
			tpanel.Controls.Add(ll_proxysetting, 2, 10);


			tpanel.SetColumnSpan(cbb_choose_uni, 2);

            tpanel.SetColumnSpan(pn_button, 2);
            tpanel.SetColumnSpan(pb, 4);
			pane_main.Controls.Add(tpanel);


            this.addBody(pane_main);
			// The button and key handlers are attached only once the form has been shown, so no
			// login can start before the window appears.
			this.Shown += (s,e) => {
				initEvents();
			};
        }
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Loads the form icon from resources and attaches the empty Load handler; initForm later
		/// overrides the client size set here.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmLogin));
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(379, 286);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "FrmLogin";
			this.Load += new EventHandler(FrmLogin_Load);
			this.ResumeLayout(false);
		}
	}
}
