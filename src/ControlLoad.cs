/*
 * Shows progress or a loading message on WinForms controls and puts their original text back when
 * disposed. The constructor and ControlLoader save each control's Text in its Tag, and Dispose
 * restores Text from Tag, so it is meant to wrap the work in a using block; the counter methods
 * rewrite the button text and pump the message loop so the change paints mid-loop.
 */
using System;
using System.Windows.Forms;
using static RALLAZO.WinTools;

namespace RALLAZO
{
    public class ControlLoad : IDisposable
    {
        
        
        int foreach_looper = 0;
        private Button btn_loader { get; set; }
        private Control control_to_load { get; set; }
        public ControlLoad()
        {
        }
        public ControlLoad( Button btnLoader)
        {
            btn_loader = btnLoader; 
            btn_loader.Tag = btn_loader.Text;
        }
        public void ButtonLoader( int all)
        {
            if (btn_loader != null)
            {
                // The counter is shown before it is incremented, so the first call displays 0.
                btn_loader.Text = foreach_looper.ToString() + " از " + all.ToString();
            }
            Application.DoEvents();
            foreach_looper++;
        }
        public void ButtonLoader()
        {
            if (btn_loader != null)
            {
                btn_loader.Text = foreach_looper.ToString();
            }

            Application.DoEvents();
            foreach_looper++;
        }
        public void ControlLoader(Control controlToLoad, string loading_text)
        {
            Application.DoEvents();
            control_to_load = controlToLoad;
            control_to_load.Tag = control_to_load.Text;

            control_to_load.Text = loading_text;
            Application.DoEvents();

        }
        

        public void Dispose()
        {
            if (btn_loader != null) btn_loader.Text = btn_loader.Tag.ToString();
            if (control_to_load != null) control_to_load.Text = control_to_load.Tag.ToString(); 
        }
    }
}
