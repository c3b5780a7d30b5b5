/*
 * Persists the application's records in a single db4o object file inside a data folder beside the
 * executable, and offers load, save and delete operations for each stored kind. Every operation
 * calls conn to open the file into the shared dba field, does its work, and closes the container
 * again in a finally block, so no container stays open between calls. Lookups use db4o
 * query-by-example, either with a type, which matches all stored instances of that class, or with
 * a prototype object built from the caller's key fields. Updates find the matching record, delete
 * it and then store the new object. Most read methods report exceptions in a message box and
 * return null or what they had collected.
 */
using System.Collections.Generic;
using System.IO;
using EltaTec;

namespace FenleTia
{
    public class Database
    {
        /// <summary>
        /// First command-line argument, which the code treats as the program's own path; the data
        /// folder is derived from its directory.
        /// </summary>
        public static string appFileName = System.Environment.GetCommandLineArgs()[0];
        /// <summary>
        /// Example: a program path of "app\prog.exe" gives "app\data\", and the database file then
        /// becomes "app\data\dbo.yap".
        /// </summary>
        public static readonly string data_folder = Path.GetDirectoryName(appFileName) + "\\data\\";
        public static readonly string yap_file_name = data_folder + "dbo.yap";
        /// <summary>
        /// Numeric keys for the stored kinds. delAll compares its argument against these, and
        /// callers get them through the matching getter methods.
        /// </summary>
        private static int _CLASS_KEY_RECENT = 1;
        private static int _CLASS_KEY_LIRTUSER = 2;
        private static int _CLASS_KEY_PROXY = 3;
        private static int _CLASS_KEY_BOOKMARK = 4;
        private static int _CLASS_KEY_DOWNLOAD_HISTORY = 5;

        /// <summary>
        /// Container for the current operation. Each public method that calls conn replaces it, and
        /// closes it before returning.
        /// </summary>
        public Db4objects.Db4o.IObjectContainer dba;

        /// <summary>
        /// Creates the data folder up front so that conn can open or create the database file
        /// inside it.
        /// </summary>
        public Database()
        {
            if (!File.Exists(data_folder))
            {
                Directory.CreateDirectory(data_folder);
            }
        }

        /// <summary>
        /// These getters return the key constants unchanged, so callers can pass them to delAll
        /// without access to the private fields.
        /// </summary>
        public int CLASS_KEY_RECENT()
        {
            return _CLASS_KEY_RECENT;
        }

        public int CLASS_KEY_LIRTUSER()
        {
            return _CLASS_KEY_LIRTUSER;
        }

        public int CLASS_KEY_PROXY()
        {
            return _CLASS_KEY_PROXY;
        }

        public int CLASS_KEY_BOOKMARK()
        {
            return _CLASS_KEY_BOOKMARK;
        }

        public int CLASS_KEY_DOWNLOAD_HISTORY()
        {
            return _CLASS_KEY_DOWNLOAD_HISTORY;
        }

        /// <summary>
        /// Opens the database file with a fresh default configuration and keeps the container in
        /// dba. Callers must close it, which every method here does in its finally block.
        /// </summary>
        public void conn()
        {
            dba = Db4objects.Db4o.Db4oEmbedded.OpenFile(Db4objects.Db4o.Db4oEmbedded.NewConfiguration(), yap_file_name);
        }

        /// <summary>
        /// Lets a caller install its own container. Any later method that calls conn overwrites
        /// this value with a newly opened one.
        /// </summary>
        public void setContainer(Db4objects.Db4o.IObjectContainer dbi)
        {
            this.dba = dbi;
        }

        /// <summary>
        /// Returns the stored owner record, or null when none exists. On an exception it shows the
        /// error in a message box and also returns null.
        /// </summary>
        public UsbOwner getUsbOwner()
        {
            conn();
            UsbOwner uo = null;
            try
            {
                // Passing a type to QueryByExample matches every stored instance of that class,
                // whatever its field values.
                Db4objects.Db4o.IObjectSet osUsb = dba.QueryByExample(typeof(UsbOwner));
                if (osUsb.Count > 0)
                {
                    foreach (UsbOwner obj in osUsb)
                    {
                        uo = (UsbOwner)osUsb.Next();
                    }
                    return uo;
                }
                else
                {
                    return null;
                }

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("usb error :" + ex.ToString());
                return null;
            }
            finally
            {
                // Closing here runs on every path, including the early returns inside try, so the
                // file is released before the result reaches the caller.
                dba.Close();
            }
        }

        /// <summary>
        /// Replaces the stored owner. When one is found it is deleted before the new object is
        /// stored; otherwise the new object is simply stored. Errors are shown in a message box and
        /// not rethrown.
        /// </summary>
        public void setUsbOwner(UsbOwner usb_owner)
        {
            conn();
            UsbOwner uo = null;
            try
            {
                Db4objects.Db4o.IObjectSet osUsb = dba.QueryByExample(typeof(UsbOwner));
                if (osUsb.Count > 0)
                {
                    foreach (UsbOwner obj in osUsb)
                    {
                        uo = (UsbOwner)osUsb.Next();
                    }
                    // The delete comes first so that storing the new object replaces the old
                    // record rather than adding another one next to it.
                    dba.Delete(uo);
                    dba.Store(usb_owner);
                }
                else
                {
                    dba.Store(usb_owner);
                }

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("usb error :" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Binds the database to one machine serial. The first call, made while no lock record
        /// exists, stores the given serial and returns true. Later calls return true only when the
        /// serial equals the stored one. Example: a first call with "A" stores it and returns true,
        /// and a later call with "B" returns false.
        /// </summary>
        public bool checkMachineSerial(string serial)
        {
            conn();
            SyteriaMachineLock r_lock = null;
            try
            {
                Db4objects.Db4o.IObjectSet osUsb = dba.QueryByExample(typeof(SyteriaMachineLock));
                if (osUsb.Count > 0)
                {
                    foreach (SyteriaMachineLock obj in osUsb)
                    {
                        r_lock = (SyteriaMachineLock)osUsb.Next();
                    }
                    // A null serial throws here when a lock record exists. The catch block shows
                    // the error and returns false.
                    if (serial.Equals(r_lock.getMachineSerial()))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    // First-run path: no lock record exists yet, so the caller's serial becomes
                    // the reference value for every later check.
                    r_lock = new SyteriaMachineLock();
                    r_lock.setMachineLock(serial);
                    dba.Store(r_lock);
                    return true;
                }

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("serial error :" + ex.ToString());
                return false;
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Looks up a User by example, using a prototype built from lu's username and password.
        /// Returns null when nothing matches, or when lookup fails after the error message is
        /// shown.
        /// </summary>
        public User readDB(User lu)
        {

            conn();
            User lu2 = null;
            try
            {
                // Under db4o's query-by-example rules, prototype fields left at their default
                // (null, 0, false) are not used as constraints. A null username or password
                // therefore widens the match instead of matching only null values.
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new User(lu.username, lu.password));
                if (osQuery.Count > 0)
                {

                    foreach (User luu in osQuery)
                    {
                        lu2 = (User)osQuery.Next();
                    }
                }
                else
                {
                    lu2 = null;
                }

            }
            catch (System.Exception ex)
            {
                // No result is assigned on this path, so the method returns null unless lu2 was
                // set before the exception.
                SyteriaMessageBox.Show("readDB:" + ex.ToString());
            }
            finally
            {

                dba.Close();
            }
            return lu2;
        }

        /// <summary>
        /// Collects all media whose prototype fields, built from book_id, match. Returns null
        /// rather than an empty list when there are none, so callers must check for null.
        /// </summary>
        public List<SyteriaMedia> getAllMediaFromBookId(string book_id)
        {
            conn();
            List<SyteriaMedia> lsm = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaMedia(book_id));
                if (osQuery.Count > 0)
                {
                    lsm = new List<SyteriaMedia>();
                    foreach (SyteriaMedia sm in osQuery)
                    {
                        lsm.Add((SyteriaMedia)osQuery.Next());
                    }
                }
                else
                {
                    lsm = null;
                }

            }
            catch (System.Exception ex)
            {
                // After an exception the method still returns lsm, which may be null or a list
                // holding only the items added before the failure.
                System.Windows.Forms.MessageBox.Show("readDB:" + ex.ToString());
            }
            finally
            {

                dba.Close();
            }
            return lsm;
        }

        /// <summary>
        /// Same pattern as the media lookup, applied to notes: the prototype is built from book_id,
        /// the result is null when nothing matches, and errors are shown in a message box.
        /// </summary>
        public List<SyteriaNote> getAllNoteFromBookId(string book_id)
        {
            conn();
            List<SyteriaNote> lsn = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaNote(book_id));
                if (osQuery.Count > 0)
                {

                    lsn = new List<SyteriaNote>();
                    foreach (SyteriaNote sn in osQuery)
                    {
                        lsn.Add((SyteriaNote)osQuery.Next());
                    }
                }
                else
                {
                    lsn = null;
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("readDB:" + ex.ToString());
            }
            finally
            {

                dba.Close();
            }
            return lsn;
        }

        /// <summary>
        /// The prototype comes from the parameterless constructor, so only the fields that
        /// constructor sets to non-default values restrict the match. The result is null when
        /// nothing is found.
        /// </summary>
        public List<SyteriaDownloadHistory> getAllSyteriaDownloadHistory()
        {
            conn();
            List<SyteriaDownloadHistory> lsn = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaDownloadHistory());
                if (osQuery.Count > 0)
                {

                    lsn = new List<SyteriaDownloadHistory>();
                    foreach (SyteriaDownloadHistory sn in osQuery)
                    {
                        lsn.Add((SyteriaDownloadHistory)osQuery.Next());
                    }
                }
                else
                {
                    lsn = null;
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("readDB:" + ex.ToString());
            }
            finally
            {

                dba.Close();
            }
            return lsn;
        }

        /// <summary>
        /// Bookmarks for a book, found by a prototype built from book_id. Returns null for no
        /// matches, and a possibly partial list after a reported error.
        /// </summary>
        public List<SyteriaBookmark> getAllBookmarkFromBookId(string book_id)
        {
            conn();
            List<SyteriaBookmark> lsb = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaBookmark(book_id));
                if (osQuery.Count > 0)
                {
                    lsb = new List<SyteriaBookmark>();
                    foreach (SyteriaBookmark sn in osQuery)
                    {
                        lsb.Add((SyteriaBookmark)osQuery.Next());
                    }
                }
                else
                {
                    lsb = null;
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("readDB:" + ex.ToString());
            }
            finally
            {

                dba.Close();
            }
            return lsb;
        }

        /// <summary>
        /// Returns a RecentUser taken from all stored instances, or null when none is stored.
        /// Errors are shown in a message box.
        /// </summary>
        public RecentUser readRecent()
        {
            conn();
            RecentUser lu = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(RecentUser));
                if (osQuery.Count > 0)
                {
                    foreach (RecentUser ru in osQuery)
                    {
                        lu = (RecentUser)osQuery.Next();
                    }

                }
                else
                {
                    lu = null;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("readRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }
            return lu;
        }

        /// <summary>
        /// Same lookup as readRecent, applied to RecentUni records.
        /// </summary>
        public RecentUni readRecentUni()
        {
            conn();
            RecentUni lu = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(RecentUni));
                if (osQuery.Count > 0)
                {
                    foreach (RecentUni ru in osQuery)
                    {
                        lu = (RecentUni)osQuery.Next();
                    }

                }
                else
                {
                    lu = null;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("readRecentUni:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }
            return lu;
        }

        /// <summary>
        /// Deletes every stored object of the kind selected by the key. Only the recent, proxy and
        /// bookmark keys have branches. Any other value, including the user and download-history
        /// keys, deletes nothing, though the file is still opened and closed.
        /// </summary>
        public void delAll(int _CLASS_KEY)
        {
            conn();
            try
            {
                if (_CLASS_KEY == _CLASS_KEY_RECENT)
                {
                    Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(RecentUser));
                    if (osQuery.Count > 0)
                    {
                        foreach (RecentUser lu in osQuery)
                        {
                            dba.Delete(lu);
                        }
                    }
                }
                else if (_CLASS_KEY == _CLASS_KEY_PROXY)
                {
                    Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(SyteriaProxy));
                    if (osQuery.Count > 0)
                    {
                        foreach (SyteriaProxy sp in osQuery)
                        {
                            dba.Delete(sp);
                        }
                    }
                }
                else if (_CLASS_KEY == _CLASS_KEY_BOOKMARK)
                {
                    Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(SyteriaBookmark));
                    if (osQuery.Count > 0)
                    {
                        foreach (SyteriaBookmark sb in osQuery)
                        {
                            dba.Delete(sb);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Deletes every note that matches a prototype built from the book id and page. If the page
        /// maps to a field left at 0, db4o does not constrain on it.
        /// </summary>
        public void delNoteFromBookIdAndPage(string book_id, int page)
        {
            conn();
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaNote(book_id, page));
                if (osQuery.Count > 0)
                {
                    foreach (SyteriaNote sn in osQuery)
                    {
                        dba.Delete(sn);
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Removes all bookmarks matching a prototype built from book_id. Errors are shown in a
        /// message box and not rethrown.
        /// </summary>
        public void delAllBookmarkFromBookId(string book_id)
        {
            conn();
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaBookmark(book_id));
                if (osQuery.Count > 0)
                {
                    foreach (SyteriaBookmark sn in osQuery)
                    {
                        dba.Delete(sn);
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Removes all media matching a prototype built from book_id.
        /// </summary>
        public void delAllMediaFromBookId(string book_id)
        {
            conn();
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaMedia(book_id));
                if (osQuery.Count > 0)
                {
                    foreach (SyteriaMedia sn in osQuery)
                    {
                        dba.Delete(sn);
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Deletes every stored media record matching the five key fields copied from sm. Copying
        /// them into a new prototype keeps any other fields of sm out of the match.
        /// </summary>
        public void delMediaFromBookId(SyteriaMedia sm)
        {
            conn();
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaMedia(sm.BOOK_ID, sm.MEDIA_NAME, sm.MEDIA_TITLE, sm.MEDIA_TYPE, sm.MEDIA_PAGE));
                if (osQuery.Count > 0)
                {
                    foreach (SyteriaMedia sn in osQuery)
                    {
                        dba.Delete(sn);
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delRecent:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Deletes download-history records that match sm's book id, user and record date. Fields
        /// that are null or zero in sdh do not narrow the match.
        /// </summary>
        public void delDownloadHistory(SyteriaDownloadHistory sdh)
        {
            conn();
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaDownloadHistory(sdh.book_id, sdh.download_history_user, sdh.download_record_date));
                if (osQuery.Count > 0)
                {
                    foreach (SyteriaDownloadHistory sn in osQuery)
                    {
                        dba.Delete(sn);
                    }
                }

            }
            catch (System.Exception ex)
            {
                SyteriaMessageBox.Show("delHist:" + ex.ToString());
            }
            finally
            {
                dba.Close();
            }

        }

        /// <summary>
        /// Returns the first stored proxy, or a new unstored proxy with null address, port 0 and
        /// false flag when none exists, so callers always get an object. There is no catch, so
        /// exceptions propagate after the container is closed.
        /// </summary>
        public SyteriaProxy readProxy()
        {
            conn();
            SyteriaProxy sp = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(SyteriaProxy));
                if (osQuery.Count > 0)
                {
                    sp = (SyteriaProxy)osQuery.Next();
                }
                else
                {
                    sp = new SyteriaProxy(null, 0, false);
                }
            }
            finally
            {
                dba.Close();
            }
            return sp;
        }

        /// <summary>
        /// Upserts a user keyed on username and password. Each call works in a newly opened
        /// container that does not know lu as an already stored object, so the old record is
        /// deleted first; otherwise Store would add a second copy. Only the first match is deleted.
        /// </summary>
        public void updateDB(User lu)
        {
            conn();
            User lu2 = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new User(lu.username, lu.password));
                if (osQuery.Count > 0)
                {
                    lu2 = (User)osQuery.Next();
                    dba.Delete(lu2);
                    dba.Store(lu);
                }
                else
                {
                    dba.Store(lu);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Keeps one note per book and page: the first note matching those two fields is replaced
        /// by sn, and when none matches sn is stored as a new record.
        /// </summary>
        public void updateDB(SyteriaNote sn)
        {
            conn();
            SyteriaNote lu2 = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaNote(sn.BOOK_ID, sn.NOTE_PAGE));
                if (osQuery.Count > 0)
                {
                    lu2 = (SyteriaNote)osQuery.Next();
                    dba.Delete(lu2);
                    dba.Store(sn);
                }
                else
                {
                    dba.Store(sn);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// The match uses all five bookmark fields, so a record is replaced only by an identical
        /// one. A bookmark that differs in any of these fields is stored as an additional record.
        /// </summary>
        public void updateDB(SyteriaBookmark sb)
        {
            conn();
            SyteriaBookmark lu2 = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaBookmark(sb.BOOK_ID, sb.BOOKMARK_VALUE, sb.BOOKMARK_PAGE, sb.BOOKMARK_LEVEL, sb.BOOKMARK_TYPE));
                if (osQuery.Count > 0)
                {
                    lu2 = (SyteriaBookmark)osQuery.Next();
                    dba.Delete(lu2);
                    dba.Store(sb);
                }
                else
                {
                    dba.Store(sb);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Unlike the updateDB overloads, this looks up and deletes nothing. Each bookmark in the
        /// list is stored directly into the newly opened container. A null list throws after the
        /// container is closed.
        /// </summary>
        public void updateBookmark(List<SyteriaBookmark> lsb)
        {
            conn();
            try
            {
                foreach (SyteriaBookmark sb in lsb)
                {
                    dba.Store(sb);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Replaces the first media record matching the five key fields, or stores sm as a new
        /// record when none matches.
        /// </summary>
        public void updateDB(SyteriaMedia sm)
        {
            conn();
            SyteriaMedia lu2 = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaMedia(sm.BOOK_ID, sm.MEDIA_NAME, sm.MEDIA_TITLE, sm.MEDIA_TYPE, sm.MEDIA_PAGE));
                if (osQuery.Count > 0)
                {
                    lu2 = (SyteriaMedia)osQuery.Next();
                    dba.Delete(lu2);
                    dba.Store(sm);
                }
                else
                {
                    dba.Store(sm);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Keyed on book id, user and record date. The first match is deleted before sdh is stored.
        /// </summary>
        public void updateDB(SyteriaDownloadHistory sdh)
        {
            conn();
            SyteriaDownloadHistory lu2 = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaDownloadHistory(sdh.book_id, sdh.download_history_user, sdh.download_record_date));
                if (osQuery.Count > 0)
                {
                    lu2 = (SyteriaDownloadHistory)osQuery.Next();
                    dba.Delete(lu2);
                    dba.Store(sdh);
                }
                else
                {
                    dba.Store(sdh);
                }
            }
            finally
            {
                dba.Close();
            }
        }
        /// <summary>
        /// Stores ru without removing earlier RecentUser records. delAll with the recent key is the
        /// method here that clears them.
        /// </summary>
        public void updateDB(RecentUser ru)
        {
            conn();
            try
            {
                dba.Store(ru);
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Stores ru the same way, without looking up or removing earlier RecentUni records.
        /// </summary>
        public void updateDB(RecentUni ru)
        {
            conn();
            try
            {
                dba.Store(ru);
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Passes lu to Delete in a newly opened container. No lookup by example is made first,
        /// unlike the other delete methods.
        /// </summary>
        public void delLU(User lu)
        {
            conn();
            try
            {
                dba.Delete(lu);
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Upserts a proxy keyed on address and port. A stored proxy with the same pair is deleted
        /// before sp_in is stored.
        /// </summary>
        public void updateDB(SyteriaProxy sp_in)
        {
            conn();
            SyteriaProxy sp = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(new SyteriaProxy(sp_in._address, sp_in._port));
                if (osQuery.Count > 0)
                {
                    sp = (SyteriaProxy)osQuery.Next();
                    dba.Delete(sp);
                    dba.Store(sp_in);
                }
                else
                {
                    dba.Store(sp_in);
                }
            }
            finally
            {
                dba.Close();
            }
        }

        /// <summary>
        /// Builds a plain-text dump of the database, with one block per User, Item, RecentUser or
        /// proxy object, separated by dashed lines. Other stored kinds add nothing to the text.
        /// There is no catch, so exceptions propagate after the container is closed.
        /// </summary>
        public string printData()
        {
            conn();
            string s = "";
            try
            {
                // A null example asks db4o for every stored object, of any class.
                Db4objects.Db4o.IObjectSet osAll = dba.QueryByExample(null);
                int i = 0;
                string line = "------------------";
                string tab = "      ";
                string eol = "\n";
                foreach (object o in osAll)
                {
                    // The counter advances for every object, printed or not, so record numbers are
                    // positions in the full result. Example: if the first object is of an
                    // unprinted kind and the second is a User, the User is labelled [2].
                    i++;
                    if (o is User)
                    {
                        User lu = (User)o;
                        string item_list = "";
                        int j = 0;
                        // Items are listed under their user with their own counter starting at 1,
                        // beside the user's item count.
                        foreach (Item uitems in lu.items)
                        {
                            j++;
                            item_list = item_list + tab + tab + "Items Name [" + j + "] : " + uitems.name + eol;
                        }

                        s = s + line + eol + tab + "Record 2EBOOKUSER at : [" + i + "]" + eol + tab + "User : [" + lu.username + "]" + eol + tab + "Password : [" + lu.password + "]" + eol + tab + "Item Count : [" + lu.items.Count.ToString() + "]" + eol + item_list + eol + line + eol;
                    }
                    else if (o is Item)
                    {
                        Item uitems = (Item)o;
                        string item_list = "";
                        item_list = item_list + tab + tab + "Items Name : " + uitems.name + eol;
                        s = s + line + eol + tab + "Record ITEM at : [" + i + "]" + eol + item_list + eol + line + eol;
                    }

                    else if (o is RecentUser)
                    {
                        RecentUser lu = (RecentUser)o;
                        s = s + line + eol + tab + "Record RECENTUSER at : [" + i + "]" + eol + tab + "User : [" + lu.user + "]" + eol + tab + "Password : [" + lu.password + "]" + eol + line + eol;
                    }
                    else if (o is SyteriaProxy)
                    {
                        SyteriaProxy sp = (SyteriaProxy)o;
                        s = s + line + eol + tab + "Record RECENTUSER at : [" + i + "]" + eol + tab + "User : [" + sp._address + "]" + eol + tab + "Password : [" + sp._port + "]" + eol + line + eol;
                    }

                }
            }
            finally
            {
                dba.Close();
            }
            return s;
        }

        /// <summary>
        /// Returns the database file path computed from the program location.
        /// </summary>
        public string getYapFile()
        {
            return yap_file_name;
        }

        /// <summary>
        /// Builds a User from the credentials of the stored RecentUser records. The loop overwrites
        /// lu on each pass, so the user from the last enumerated record is returned. Returns null
        /// when there are none.
        /// </summary>
        public User chkRecentUser()
        {
            conn();
            User lu = null;
            try
            {
                Db4objects.Db4o.IObjectSet osQuery = dba.QueryByExample(typeof(RecentUser));
                if (osQuery.Count > 0)
                {
                    foreach (RecentUser ru in osQuery)
                    {
                        lu = new User(ru.user, ru.password);
                    }
                }
                else
                {
                    lu = null;
                }
            }
            catch (System.Exception)
            {
                // Unlike the other readers, this one swallows the exception without showing a
                // message and returns null.
                lu = null;
            }
            finally
            {
                dba.Close();
            }
            return lu;
        }

    }

}
