/*
 * Serializable settings object with a single flag, GroupView, which defaults to false.
 */
using System;
using System.ComponentModel;

namespace Component.OutputPanel.Data
{
    [Serializable]
    public class DisplayDefenition
    {
        private bool _groupView = false;

        public bool GroupView
        {
            get { return _groupView; }
            set { _groupView = value; }
        }

    }
}
