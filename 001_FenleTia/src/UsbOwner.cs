/*
 * Stores a USB owner's user id and name, which are always set together through `setUsbOwner`. The
 * getters return an empty string instead of null, both before any set and after null was passed.
 */
using System;

namespace FenleTia
{
    public class UsbOwner
    {
        private String user_id_owner { get; set; }
        private String user_name { get; set; }

        public void setUsbOwner(String user_id,String username)
        {
            this.user_id_owner = user_id;
            this.user_name = username;
        }
        public String getUsbOwnerUserId()
        {
            if (this.user_id_owner == null) return "";
            return this.user_id_owner;
        }
        public String getUsbOwnerUsername()
        {
            if (this.user_name == null) return "";
            return this.user_name;
        }
    }
}
