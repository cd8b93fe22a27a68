/*
 * Holds a set of user-adjustable values for the program as plain properties and tells listeners
 * when any of them changes. Every setter compares the incoming value with its backing field. Only
 * when they differ does it store the value and call OnPropertyChanged, which raises
 * PropertyChanged with the property's own name. Clone produces a copy through MemberwiseClone, so
 * a caller can take a snapshot of the current values and edit it apart from the original.
 */
using System;
using System.ComponentModel;

namespace LongChat
{
    /// <summary>
    /// Implements ICloneable for copying and INotifyPropertyChanged so that listeners can follow
    /// edits. There is no constructor, so numeric fields start at zero, bools at false and strings
    /// at null.
    /// </summary>
    public class Setables : ICloneable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name at compile time, so a
        /// setter such as chirpRate raises the event with "chirpRate" without passing it. The
        /// null-conditional call skips raising when nothing is subscribed, and handlers run on
        /// whichever thread did the set.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _chirpRate;
        public int chirpRate
        {
            get { return _chirpRate; }
            set
            {
                // Skipping equal values keeps listeners from being notified when nothing changed.
                // Every other setter below follows this same check, store, notify order.
                if (value != _chirpRate)
                {
                    _chirpRate = value;
                    OnPropertyChanged();
                }
            }
        }
        private int _sampleRate;
        public int sampleRate
        {
            get { return _sampleRate; }
            set
            {
                if (value != _sampleRate)
                {
                    _sampleRate = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _f0;
        public int f0
        {
            get { return _f0; }
            set
            {
                if (value != _f0)
                {
                    _f0 = value;
                    OnPropertyChanged();
                }
            }
        }
        private int _bitsPerSymbol;
        public int bitsPerSymbol
        {
            get { return _bitsPerSymbol; }
            set
            {
                if (value != _bitsPerSymbol)
                {
                    _bitsPerSymbol = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _dataOnlyBL;
        public int dataOnlyBL
        {
            get { return _dataOnlyBL; }
            set
            {
                if (value != _dataOnlyBL)
                {
                    _dataOnlyBL = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _f1;
        public int f1
        {
            get { return _f1; }
            set
            {
                if (value != _f1)
                {
                    _f1 = value;
                    OnPropertyChanged();
                }
            }
        }
        private double _noiseMean;
        public double noiseMean
        {
            get { return _noiseMean; }
            set
            {
                // For doubles, != treats NaN as unequal to itself. Assigning NaN to a field that
                // already holds NaN therefore still stores it and raises the event each time.
                if (value != _noiseMean)
                {
                    _noiseMean = value;
                    OnPropertyChanged();
                }
            }
        }
        private double _noiseStdDve;
        public double noiseStdDve
        {
            get { return _noiseStdDve; }
            set
            {
                if (value != _noiseStdDve)
                {
                    _noiseStdDve = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _channels;
        public int channels
        {
            get { return _channels; }
            set
            {
                if (value != _channels)
                {
                    _channels = value;
                    OnPropertyChanged();
                }
            }
        }
        private int _bits;
        public int bits
        {
            get { return _bits; }
            set
            {
                if (value != _bits)
                {
                    _bits = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _playBack;
        public bool playBack
        {
            get { return _playBack; }
            set
            {
                if (value != _playBack)
                {
                    _playBack = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _simulation;
        public bool simulation
        {
            get { return _simulation; }
            set
            {
                if (value != _simulation)
                {
                    _simulation = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _rigModel;
        public string rigModel
        {
            get { return _rigModel; }
            set
            {
                // String != compares contents, not references, so assigning an equal string built
                // elsewhere raises nothing. Assigning null when the field is already null raises
                // nothing either.
                if (value != _rigModel)
                {
                    _rigModel = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _portName;
        public string portName
        {
            get { return _portName; }
            set
            {
                if (value != _portName)
                {
                    _portName = value;
                    OnPropertyChanged();
                }
            }
        }
        private string _callSign;
        public string callSign
        {
            get { return _callSign; }
            set
            {
                if (value != _callSign)
                {
                    _callSign = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isCheckSum;
        public bool isCheckSum
        {
            get { return _isCheckSum; }
            set
            {
                if (value != _isCheckSum)
                {
                    _isCheckSum = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _rxWhileTx;
				public bool rxWhileTx
				{
						get { return _rxWhileTx; }
						set
						{
								if (value != _rxWhileTx)
								{
										_rxWhileTx = value;
										OnPropertyChanged();
								}
						}
				}
        private double _threshold;
        public double threshold
        {
            get { return _threshold; }
            set
            {
                if (value != _threshold)
                {
                    _threshold = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: every field, including strings and the
        /// PropertyChanged delegate, is copied by reference. Handlers subscribed to the original
        /// are therefore also subscribed on the clone and fire when the clone's properties change.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
