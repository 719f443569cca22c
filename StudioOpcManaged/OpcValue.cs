/*
 * Carries one value with its timestamp, numeric status code and status message.
 */
using System;

namespace StudioOpcManaged
{
    public class OpcValue
    {
        public object Value { get; set; }
        public DateTime TimeStamp { get; set; }
        public uint StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }
}
