/*
 * Holds five strings describing a recent entry, each exposed through a plain get/set property with
 * no validation.
 */
using System;

namespace FenleTia
{
    public class RecentUni
    {
        String _UNI_ID;

        public String UNI_ID
        {
            get { return _UNI_ID; }
            set { _UNI_ID = value; }
        }
        String _UNI_NAME;

        public String UNI_NAME
        {
            get { return _UNI_NAME; }
            set { _UNI_NAME = value; }
        }
        String _UNI_SNAME;

        public String UNI_SNAME
        {
            get { return _UNI_SNAME; }
            set { _UNI_SNAME = value; }
        }
        String _UNI_LINK;

        public String UNI_LINK
        {
            get { return _UNI_LINK; }
            set { _UNI_LINK = value; }
        }
        String _T4_ID;

        public String T4_ID
        {
            get { return _T4_ID; }
            set { _T4_ID = value; }
        }
    }
}
