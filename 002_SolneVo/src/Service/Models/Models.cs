/*
 * Models for beacon scanning and notifications. BeaconFoundEventArgs carries the beacons from one
 * scan. BBeacon adds the measured accuracy and proximity to a stored beacon. ObjNotification holds
 * the id, title, text and redirect target of a notification.
 */
using System;
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Xamarin.Forms;

namespace SolneVo.Service.Models
{
    public class BeaconFoundEventArgs : EventArgs
    {
        public List<BBeacon> Data
        {
            get;
            protected set;
        }
 
        public BeaconFoundEventArgs(List<BBeacon> data)
        {
            Data = data;
        }

    }

    public class BBeacon : ResBeacons.DatBeacon
    { 
        public double Accuracy{get;set;}
        public int Proximity{get;set;}

        public string Readable
        {
            // Example: Major 1, Minor 2, Proximity 3 and Accuracy 3.456 give "Maj:1 Min:2 [3]
            // 03.46m ", because "00.00" pads to two integer digits and rounds to two decimals.
            get { return "Maj:" + this.Major + " Min:" + this.Minor + " [" + Proximity + "] " + string.Format("{0:00.00}", Accuracy) + "m "; }
        }

        public override string ToString()
        {
            return this.UUID + Readable;
        }
    }

    public class ObjNotification
    {

        public int Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Redirect { get; set; }
    }
}
