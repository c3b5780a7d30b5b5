/*
 * Keeps a list of toggle buttons where one can be selected and locked while all others are
 * cleared.
 */
using System.Collections.Generic;
using EltaTec;

namespace FenleTia
{
    public class SyteriaToggleGroup : List<SyteriaToggleButton>
    {
        public SyteriaToggleGroup()
            : base()
        {

        }

        /// <summary>
        /// Passing a button that is not in the list clears and enables every button.
        /// </summary>
        public void SetToggleAt(SyteriaToggleButton setButton)
        {
            int count = this.Count;

            for(int i=0; i < count; i++)
            {
                if (setButton == this[i])
                {
                    this[i].ToggleState = true;
                    this[i].Enabled = false;
                }
                else
                {
                    this[i].ToggleState = false;
                    this[i].Enabled = true;
                }
            }
        }
    }
}
