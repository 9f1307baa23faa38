/*
 * Event data that carries one BufferFileItem together with a writable Cancel flag, which starts
 * false and can be set by handlers.
 */
using System;
using Teldevex.Heureka.Geoprocessing.BufferZones;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public class FileItemChangedEventArgs : EventArgs
        {
            public BufferFileItem BufferFileItem { get; set; }

            public bool Cancel { get; set; }
            
            public FileItemChangedEventArgs(BufferFileItem bufferFileItem)
            {
                BufferFileItem = bufferFileItem;
            }
        }
}
