/*
 * Holds the serial port name, baud rate and handshake mode together as one object, set in a single
 * constructor call.
 */
using System.IO.Ports;

namespace VenomIDE2
{
    class ComPortSettings
    {
        public string PortName;
        public int BaudRate;
        public Handshake Handshake;

        public ComPortSettings(string PortName, int BaudRate, Handshake Handshake)
        {
            this.PortName = PortName;
            this.BaudRate = BaudRate;
            this.Handshake = Handshake;
        }
    }
}
