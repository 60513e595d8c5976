/*
 * Holds one machine's name, address text and MAC text; the DataContract attributes let
 * DataContractJsonSerializer write and read it inside the stored Computers collection.
 */
using System.Runtime.Serialization;

namespace PCWaker
{
    [DataContract]
    public class Computer
    {

        [DataMember]
        public string name
        {
            get;
            set;
        }

        [DataMember]
        public string ip
        {
            get;
            set;
        }

        [DataMember]
        public string mac
        {
            get;
            set;
        }

        public Computer(string name, string ip, string mac)
        {
            this.name = name;
            this.ip = ip;
            this.mac = mac;
        }

    }
}
