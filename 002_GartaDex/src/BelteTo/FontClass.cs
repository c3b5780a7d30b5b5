using System.Drawing;

namespace BelteTo
{
    class FontClass
    {
        public static Font _defaultFont = new Font("Tahoma", 10, FontStyle.Regular);
  
    }
}
