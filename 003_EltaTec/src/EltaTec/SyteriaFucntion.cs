/*
 * Builds WinForms layout helpers: a network availability check and a TableLayoutPanel whose column
 * and row sizes come from short text specs. CreateTableLayoutPanel sets one column per
 * LayoutColumn entry and one row per LayoutRow entry, then sends each entry through checkDataCase.
 * checkDataCase turns the text into a two-element pair of sizing kind and number, and the panel
 * adds a matching ColumnStyle or RowStyle in the same order.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;

[assembly:CLSCompliant(true)]
namespace EltaTec
{
    public class SyteriaFucntion
    {
        public static Boolean hasInternetConnection()
        {
            // Reports whether any network interface is available, which does not prove an internet
            // host can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static TableLayoutPanel CreateTableLayoutPanel(string[] LayoutColumn, string[] LayoutRow, DockStyle dock)
        {
            TableLayoutPanel data = new TableLayoutPanel();
            data.Dock = dock;
            data.ForeColor = SyteriaColor.grey_1;
            data.BackColor = SyteriaColor.grey_bg;
            data.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            // Counts come from the array lengths, so each spec string yields exactly one style at
            // its own index.
            data.ColumnCount = LayoutColumn.Length;
            data.RowCount = LayoutRow.Length;
            int[] returnArray;
            for (int i=0; i < data.ColumnCount; i++)
            {
                // Element 0 holds the sizing kind and element 1 the size; for example "120a" gives
                // Absolute 120 and "50p" gives Percent 50.
                returnArray = checkDataCase(LayoutColumn[i]);
                if (returnArray[0] == KEY_CASE_AUTOSIZE)
                {
                    data.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                } else if (returnArray[0] == KEY_CASE_ABSOLUTE)
                {
                    data.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, returnArray[1]));
                }
                else if (returnArray[0] == KEY_CASE_PERCENT)
                {
                    data.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, returnArray[1]));
                }
            }
            for (int j = 0; j < data.RowCount; j++)
            {
                returnArray = checkDataCase(LayoutRow[j]);
                if (returnArray[0] == KEY_CASE_AUTOSIZE)
                {
                    data.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }
                else if (returnArray[0] == KEY_CASE_ABSOLUTE)
                {
                    data.RowStyles.Add(new RowStyle(SizeType.Absolute, returnArray[1]));
                }
                else if (returnArray[0] == KEY_CASE_PERCENT)
                {
                    data.RowStyles.Add(new RowStyle(SizeType.Percent, returnArray[1]));
                }
            }
            return data;     
        }

        /// <summary>
        /// Packs the kind and value into the two-element array that both loops in
        /// CreateTableLayoutPanel read by index.
        /// </summary>
        private static int[] AssignArrayResult(int key, int value)
        {
            int[] data = new int[2];
            data[0] = key;
            data[1] = value;           
            return data;
        }
        
        /// <summary>
        /// Kind codes stored in element 0 of the pair; the loops compare against these exact
        /// values.
        /// </summary>
        static int KEY_CASE_ABSOLUTE  = 0;
        static int KEY_CASE_PERCENT   = 1;
        static int KEY_CASE_AUTOSIZE  = 2;

        private static int[] checkDataCase(string data)
        {
            // A lone "A" would otherwise reach the next check and become Absolute 0, so it is
            // caught here as AutoSize; a null entry throws here.
            if(data.Trim().Equals("A") || data.Trim().Equals("a"))
            {
                return AssignArrayResult(KEY_CASE_AUTOSIZE, 0);
            }
            if (data.Contains('a') || data.Contains('A')) {
                // Every letter a is stripped and the rest parsed, so "12a" and "a12" both give 12,
                // while text that still fails to parse gives size 0.
                data = data.Replace("a", ""); data = data.Replace("A", "");
                int resultValue;
                try {
                    resultValue = int.Parse(data.Trim());
                } catch {
                    resultValue = 0;
                }
                return AssignArrayResult(KEY_CASE_ABSOLUTE, resultValue);
            }
            // Letter a is tested first, so any spec that holds both letters is treated as
            // absolute.
            if (data.Contains('p') || data.Contains('P')){
                data = data.Replace("p", ""); data = data.Replace("P", "");
                int resultValue;
                try
                {
                    resultValue = int.Parse(data.Trim());
                }
                catch
                {
                    resultValue = 0;
                }
                return AssignArrayResult(KEY_CASE_PERCENT, resultValue);
            }

            // Any other text, including empty or plain digits such as "40", falls back to
            // AutoSize.
            return AssignArrayResult(KEY_CASE_AUTOSIZE, 0);
        }
    }
}
