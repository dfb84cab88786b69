/*
 * Defers a start-up function to the first tick of a 50 ms Windows Forms timer. The function
 * therefore runs on the UI thread once the message loop handles the tick, after the constructor
 * has returned. A wait cursor is shown around the call.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools
{    
    public class InitializeTool
    {
        public delegate void InitalizeFunction();

        private InitalizeFunction _initFunction;
        private Timer _initializeTimer = null;
        private int _initializeTimerCounter = 0;
        private bool _initializeCompleted = false;

        public InitializeTool(InitalizeFunction initFunction)
        {
            _initFunction = initFunction;
            _initializeTimer = new Timer();
            _initializeTimer.Interval = 50;
            _initializeTimer.Tick += new EventHandler(_initializeTimer_Tick);
            _initializeTimer.Enabled = true;
        }

        public bool Completed { get { return _initializeCompleted; } }

        private void _initializeTimer_Tick(object sender, EventArgs e)
        {
            _initializeTimer.Enabled = false;
            _initializeTimerCounter++;
            // The timer is already off, but a tick that was queued earlier could still arrive; the
            // counter lets the function run only once.
            if (_initializeTimerCounter > 1) return;

            Zentevo.Tools.PDA.WaitCursor.Show();
            _initFunction();
            Zentevo.Tools.PDA.WaitCursor.Hide();

            // If the function throws, this line is not reached and Completed stays false.
            _initializeCompleted = true;
        }
    }
}
