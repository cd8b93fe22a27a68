/*
 * Holds values the program updates while it runs and reports each change through PropertyChanged,
 * optionally on the thread of a given ISynchronizeInvoke owner. The constructor stores that owner,
 * and each setter stores a new value and calls OnPropertyChanged. When the caller is on another
 * thread, OnPropertyChanged marshals the handler call through the owner.
 */
using System;
using System.ComponentModel;

namespace LongChat
{
    public class NonSetables : ICloneable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This is null when no owner is given, and then handlers always run on the setter's
        /// thread.
        /// </summary>
        private ISynchronizeInvoke syncronzeInvoke;

        public NonSetables(ISynchronizeInvoke value=null)
        {
					syncronzeInvoke = value;
        }
        
				private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
			      if (syncronzeInvoke != null && syncronzeInvoke.InvokeRequired)
				  {
							// Invoke is synchronous, so the setter's thread waits until the
							// handlers have finished on the owner's thread.
							syncronzeInvoke.Invoke(handler, new object[] { this, new PropertyChangedEventArgs(propertyName) });
					}
					else
					{
							handler(this, new PropertyChangedEventArgs(propertyName));
					}
			}
        }

        private int _frequency;
        public int frequency
        {
            get { return _frequency; }
            set
            {
                if (value != _frequency)
                {
                    _frequency = value;
                    OnPropertyChanged();
                }
            }
        }
        private double _rfPower;
        public double rfPower
        {
            get { return _rfPower; }
            set
            {
                if (value != _rfPower)
                {
                    _rfPower = value;
                    OnPropertyChanged();
                }
            }
        }
        private string _SNR;
        public string SNR
        {
            get { return _SNR; }
            set
            {
                if (value != _SNR)
                {
                    _SNR = value;
                    OnPropertyChanged();
                }
            }
        }
        private string _THR;
        public string THR
        {
            get { return _THR; }
            set
            {
                if (value != _THR)
                {
                    _THR = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _DeltaF;
        public string DeltaF
        {
            get { return _DeltaF; }
            set
            {
                if (value != _DeltaF)
                {
                    _DeltaF = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _bandWidth;

        public int bandWidth
        {
            get { return _bandWidth; }
            set
            {
                if (value != _bandWidth)
                {
                    _bandWidth = value;
                    OnPropertyChanged();
                }
            }
        }

				private string _mode;
				public string mode
				{
						get { return _mode; }
						set
						{
								if (value != _mode)
								{
										_mode = value;
										OnPropertyChanged();
								}
						}
				}
        /// <summary>
        /// The enum comparison works like the int ones: setting the current state again raises
        /// nothing.
        /// </summary>
        private Global.ProgramStates _programState;
        public Global.ProgramStates programState
        {
					get { return _programState; }
					set
					{
						if (value != _programState)
						{
							_programState = value;
							OnPropertyChanged();
						}
					}
        }


				private string _messageRX;
				public string messageRX
				{
						get { return _messageRX; }
						set
						{
								// Unlike the other setters there is no equality check, so
								// assigning the same text again still raises PropertyChanged.
								_messageRX = value;
								OnPropertyChanged();
                }
				}
				
        public object Clone()
        {
					// The shallow copy shares the syncronzeInvoke owner and the subscribed
					// handlers with the original.
					return this.MemberwiseClone();
        }
    }
}
