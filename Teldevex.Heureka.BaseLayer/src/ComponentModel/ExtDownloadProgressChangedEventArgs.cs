/*
 * Holds download progress as a percentage plus received and total byte counts, all freely
 * settable.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    public class ExtDownloadProgressChangedEventArgs : EventArgs
    {
        public int ProgressPercentage { get; set; }
        public Int64 TotalBytesToReceive { get; set; }
        public Int64 BytesReceived { get; set; }


    }
}
