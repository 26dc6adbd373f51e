/*
 * Base split model that stores start, length and time and derives speed as length over time and
 * pace as time over length. It raises property-change notifications so bound views update the
 * derived values too. Setting Length or Time also announces Speed and Pace, because both are
 * computed on every read rather than stored. The members are virtual so that subclasses can
 * override them.
 */
using System;
using System.ComponentModel;

namespace GarveRex.Portable.Model
{
    public class Split : ISplit, INotifyPropertyChanged
    {
        #region variables
        protected double _start;
        protected double _length;
        protected double _time;
        #endregion variables

        /// <summary>
        /// Start stays 0; this suits cases where only distance and duration are known.
        /// </summary>
        public static Split SplitForLengthAndTime(double length, double time)
        {
            return new Split(){ Length =length, Time=time };
        }

        #region IMMUTABLE ATTRIBUTES
        public virtual double Start 
        {
            get { return _start; }
            set { _start = value; NotifyPropertyChanged("Start"); }
        }
        public virtual double Length 
        {
            get { return _length; }
            // Length feeds both derived values, so all three names are raised.
            set { _length = value; NotifyPropertyChanged(new string[] { "Length", "Speed", "Pace" }); }
        }

        public virtual bool IsLap { get; set; }
        #endregion IMMUTABLE ATTRIBUTES

        #region MUTABLE ATTRIBUTES 
        public virtual double Time
        {
            get {return _time;}
            // Time also feeds Speed and Pace, so both are announced.
            set {_time = value; NotifyPropertyChanged(new string[]{"Speed","Pace"}) ;}
        }
        #endregion MUTABLE ATTRIBUTES


        public virtual double Speed 
        {
            // No guard against zero: with double division a zero time gives infinity, or NaN when
            // the length is also 0. For example, 1000 over 250 gives 4.
            get { return _length / _time ; }            
        }

        public virtual double Pace
        {
            // Inverse of Speed: 250 over 1000 gives 0.25, and a zero length gives infinity or NaN.
            get { return _time / _length; }
        }

        #region constructors
        /// <summary>
        /// Takes an end position, not a length: start 1000 and end 2000 give a length of 1000.
        /// </summary>
        public Split(double startValue, double endValue)
        {
            this.Start = startValue;
            this.Length = endValue - startValue;
        }      

        public Split()
        {
        }
        #endregion constructors

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Accepts one name or an array of names. Anything else throws, but only when a handler is
        /// attached, because the type check sits inside the null test.
        /// </summary>
        protected void NotifyPropertyChanged(object propertyNameObj)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // can't cause a null reference.
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;

            if (propertyChangedHandler != null)
            {
                String[] propertyNameArray;
                if (propertyNameObj is String)
                {
                    propertyNameArray = new String[] { propertyNameObj as String };
                }
                else if (propertyNameObj is String[])
                {
                    propertyNameArray = propertyNameObj as String[];
                }
                else { 
                    throw new ArgumentException("The argument must be either a string or an array of strings.");
                }

                foreach (String propertyName in propertyNameArray)
                {
                    propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
                }                
            }
        }
        #endregion INotifyPropertyChanged Members
    }
}
