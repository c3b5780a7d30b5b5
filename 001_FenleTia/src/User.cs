/*
 * `User` holds login credentials, profile fields, a `Uni` and a list of items. Both constructors
 * create an empty list, so `addItem` works at once unless the setter replaces the list with null.
 * `RecentUser` is a plain holder of name, password and `Uni`.
 */
using System.Collections.Generic;

namespace FenleTia
{
    public class User
    {

        public string username { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string id { get; set; }
        public Uni uni { get; set; }
        public List<Item> items { get; set; }

        public User(string user_name, string passwords){
            this.username= user_name;
            this.password= passwords;
            items = new List<Item>();
        }
        public User(string user_name)
        {
            this.username = user_name;
            items = new List<Item>();
        }

        public void addItem(Item item)
        {
            this.items.Add(item);
        }
    }

    public class RecentUser
    {
        public string user { get; set; }
        public string password { get; set; }
        public Uni uni { get; set; }
    }
}
