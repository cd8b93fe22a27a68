/*
 * Runs the main chat window of a text modem built on Chirps, Modulator and DeModulator: it
 * connects to a rig over a serial port, captures audio and decodes incoming blocks on a dedicated
 * acquisition thread, and sends typed text by keying PTT and playing modulated audio. The NAudio
 * capture callback writes samples into myFifo under its SyncRoot lock and raises newData. The
 * acquisition loop drains the FIFO under the same lock, steps the demodulator through its
 * detection states, and publishes decoded text and signal figures through NonSetup. Changes to
 * NonSetup.programState or messageRX fire NonSetablesChanged, which starts or stops the thread and
 * audio devices and appends received text. Sending needs a prior connect, because rig is assigned
 * only in ConnectToRig and the send buttons are enabled only by the connected state.
 */
namespace LongChat
{
    using Mediator;
    using NAudio.Wave;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    public class FormMain : Form
    {
        /// <summary>
        /// Set to true by SendText after each transmission starts.
        /// </summary>
        private bool collectAnalysisData;
        private Rig rig;
        /// <summary>
        /// Guards TransmitData: a caller spins while it is true, then sets it under lock(this) for
        /// the length of one keyed transmission.
        /// </summary>
        private bool radioBusy = false;
        /// <summary>
        /// Polled by the acquisition loop on every pass; setting it true ends the loop, which then
        /// stops and closes the rig on that thread.
        /// </summary>
        private bool acqThreadIsAborting;
        private NonSetables NonSetup;
        private Chirps myChirps;
        private Noise myNoise;
        private Modulator myModulator;
        private DeModulator myDemodulator;
        private List<AnalysisData> listAnalysisData;
        private BitArray testBitsArray;
        /// <summary>
        /// Shared sample buffer between the capture callback (writer) and the acquisition thread
        /// (reader); every access in this class takes its SyncRoot lock.
        /// </summary>
        private ShortFifo myFifo;
        private BufferedWaveProvider bwp;
        private WaveIn wi;
        private WaveOut wo;
        /// <summary>
        /// Read position in myModulator.audioBlock used only in simulation mode; reset to 0
        /// whenever capture starts or a send begins, so the simulated signal replays from its first
        /// sample.
        /// </summary>
        private int indexChirp;
        /// <summary>
        /// Set by the capture callback after each buffer and cleared by the acquisition loop before
        /// it drains the FIFO.
        /// </summary>
        private bool newData;
        private Thread AcqThread;
        /// <summary>
        /// Holds the text to send; filled when chatTextBox loses focus, so clicking Send captures
        /// what was typed before the box shows its placeholder again.
        /// </summary>
        private string textTX;
        private Version progVersion;

        public FormMain()
        {
            // When the clock test passes, the process shows the message and exits with code 1
            // before any setup, rig or audio object is created.
            if (System.DateTime.Now.Year > 2022 || DateTime.Now.Month >= 06)
            {
                MessageBox.Show(this, "Please download the latest version of software for compatibility with other ham radios.");
                Environment.Exit(1);
            }
            Global global = new Global();

            // NonSetup must exist before SetToDefaultsRadioEntry, which writes only to it.
            NonSetup = new NonSetables(this);
            SetToDefaultsRadioEntry();

            // Sized as five seconds of samples at the configured rate, e.g. 8000 Hz gives 40000
            // samples.
            myFifo = new ShortFifo(Global.Setup.sampleRate * 5);

            this.InitializeComponent();

            progVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            GoogleAPI gapi = new GoogleAPI();
            string existingVer = null;
            // A non-null result is appended to the localized notice; null shows nothing.
            existingVer = gapi.GetVersion(progVersion);
            if (existingVer != null)
            {
                MessageBox.Show(this, Global.LocRM.GetString("strNewVersionAvailable") + existingVer);
            }
            analysisButton.Visible = false;
            analysisButton.Enabled = false;
            SetPrimPoly();
            this.Text = "LongChat  (" + Global.Setup.rigModel + ")";  // Global setup for program title
            int noiseLength;
            if (Global.Setup.noiseStdDve == 0)
            {
                noiseLength = Global.Setup.sampleRate / Global.Setup.chirpRate;
            }
            else
            {
                noiseLength = 2 * Global.Setup.f1 / Global.Setup.chirpRate; // bw = 2 * Global.Setup.f1
            }
            int valuesRequiredForPeterC = Global.Setup.sampleRate / (2 * Global.Setup.f1);
            // The demodulator is not built here; AcqusitionMethod builds it from whatever myChirps
            // holds when the thread starts.
            myChirps = new Chirps(Global.Setup.sampleRate, Global.Setup.chirpRate, Global.Setup.f0, Global.Setup.f1);
            myModulator = new Modulator(myChirps, Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);

            NonSetup.programState = Global.ProgramStates.startup;
            // The status label shows the programState value through data binding.
            this.labelStatus.DataBindings.Add("Text", NonSetup, "programState");
            // Subscribed after the startup state is assigned above, so that assignment does not
            // run the handler, and after InitializeComponent, so the buttons it touches exist.
            NonSetup.PropertyChanged += new PropertyChangedEventHandler(this.NonSetablesChanged);
            // Every time the box gains focus its content is cleared, including any text typed
            // earlier; that text survives only in textTX.
            chatTextBox.GotFocus += (object source, EventArgs e) =>
            {
                chatTextBox.Text = "";
                chatTextBox.ForeColor = Color.Black;
                chatTextBox.Font = new Font(chatTextBox.Font, FontStyle.Regular);
            };
            // Saves the text before restoring the grey italic placeholder, so textTX never
            // receives the placeholder itself.
            chatTextBox.LostFocus += (object source, EventArgs e) =>
            {
                textTX = chatTextBox.Text;
                chatTextBox.Text = "Type here";
                chatTextBox.ForeColor = Color.Gray;
                chatTextBox.Font = new Font(chatTextBox.Font, FontStyle.Italic);
            };
        }

        /// <summary>
        /// Runs on its own thread from the connected state until acqThreadIsAborting is set. Each
        /// pass copies rig readings into NonSetup. When the capture callback has signalled new
        /// data, it drains the FIFO sample by sample under the FIFO lock, feeds each sample's
        /// square to two DelayAndSum accumulators, and drives the demodulator state machine. It
        /// also optionally echoes the samples to the output device.
        /// </summary>
        public void AcqusitionMethod()
        {
            // A fresh list per acquisition run.
            listAnalysisData = new List<AnalysisData>();

            int LAakqMethodIndex = 0;
            Int16 lsifDataIn;
            // Byte buffer for playback echo: two bytes per 16-bit sample, so room for sampleRate
            // samples.
            byte[] data = new byte[Global.Setup.sampleRate * 2];
            int lsifDataAvailable;

            // Seven bytes of 'U' (0x55) give a 56-bit BitArray of alternating bits, later handed
            // to FormAnalysis.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes("UUUUUUU");
            testBitsArray = new BitArray(bytes);
            myFifo.Reset();
            newData = false;
            acqThreadIsAborting = false;
            // Built here so it sees the current myChirps and the FIFO that the capture callback
            // fills.
            myDemodulator = new DeModulator(myChirps, myFifo, Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);
            // Both accumulators share the first argument chirpLengthPA − 2·w, where w is
            // preamblePeakSearchWidth; e.g. chirpLengthPA 1000 and w 50 give (900, 100) and (900,
            // 4200).
            DelayAndSum das = new DelayAndSum((myChirps.chirpLengthPA - 2 * myDemodulator.preamblePeakSearchWidth), 2 * myDemodulator.preamblePeakSearchWidth);
            DelayAndSum dasc = new DelayAndSum((myChirps.chirpLengthPA - 2 * myDemodulator.preamblePeakSearchWidth), 4 * myChirps.chirpLengthPA + 4 * myDemodulator.preamblePeakSearchWidth);
            double maxIQ = 0;
            while (this.acqThreadIsAborting == false)
            {
                // Rig readings are copied on every pass, even when no audio arrived, so the
                // display tracks the radio.
                NonSetup.frequency = Convert.ToInt32(rig.Freq);
                NonSetup.mode = rig.Mode.ToString();
                // A zero width reading leaves the last shown bandwidth in place.
                if (rig.Width != 0)
                {
                    NonSetup.bandWidth = Convert.ToInt32(rig.Width);
                }
                NonSetup.rfPower = rig.rFPower;
                if (newData)
                {
                    newData = false;
                    lock (myFifo.SyncRoot)
                    {
                        myFifo.UnreadADataLength();
                        // Counts samples copied into data for playback in this batch; restarts at
                        // 0 per batch.
                        lsifDataAvailable = 0;
                        while (myFifo.AReady())
                        {
                            lsifDataIn = myFifo.ReadA();
                            // The squared Int16 always fits in an int: at most 32768² =
                            // 1,073,741,824.
                            das.Sum(lsifDataIn * lsifDataIn);
                            dasc.Sum(lsifDataIn * lsifDataIn);

                            if (myDemodulator.detected == DeModulator.Detected.Third)
                            {
                                double ratio = das.Sum() / dasc.Sum();
                            }

                            if (das.Sum()<0)
                            {
                                lsifDataAvailable = lsifDataAvailable;
                            }
                            if (dasc.Sum() < 0)
                            {
                                lsifDataAvailable = lsifDataAvailable;
                            }
                            // Reception is skipped while transmitting unless rxWhileTx is set;
                            // Global.isTxOn is raised by SendText and cleared by PlayMethod.
                            if (Global.Setup.rxWhileTx || !Global.isTxOn)
                            {
                                // The demodulator's detected state selects the work per sample:
                                // preamble correlation until Third, symbol correlation in Third,
                                // and decoding once a whole Block is in.
                                if (myDemodulator.detected == DeModulator.Detected.None || myDemodulator.detected == DeModulator.Detected.First ||
                                    myDemodulator.detected == DeModulator.Detected.Second)
                                {
                                    maxIQ = myDemodulator.CorrelatePreAmblesIQ(LAakqMethodIndex);
                                }
                                else if (myDemodulator.detected == DeModulator.Detected.Third)
                                {
                                    // do symbol correlation
                                    myDemodulator.CorrelateSymbolsIQ();
                                }
                                else if (myDemodulator.detected == DeModulator.Detected.Block)
                                {
                                    // Assigning messageRX raises NonSetablesChanged, which appends
                                    // the text to the chat pane.
                                    NonSetup.messageRX = myDemodulator.SymbolsToString();
                                    // THR shows the smallest preamble correlation r; SNR is r²/(1
                                    // − r²) in dB. For r = 0.9: 0.81 / 0.19 ≈ 4.26, 10·log10 ≈
                                    // 6.3, shown as "6.3 dB".
                                    double minThr = myDemodulator.preambleR.Min();
                                    NonSetup.THR = string.Format("{0:0.##}   ", minThr);
                                    minThr = (minThr * minThr) / (1 - (minThr * minThr));
                                    minThr = 10 * Math.Log10(minThr);
                                    NonSetup.SNR = string.Format("{0:0.#} dB", minThr);
                                    NonSetup.DeltaF = (-myDemodulator.shiftedFreq).ToString() + " Hz";
                                    // Returning to None with index −1 makes the next samples start
                                    // a new preamble search.
                                    myDemodulator.detected = DeModulator.Detected.None;
                                    myDemodulator.index = -1;
                                }
                            }
                            if (Global.Setup.playBack)
                            {
                                // Little-endian packing: sample 0x1234 becomes data[n] = 0x34 and
                                // data[n+1] = 0x12.
                                data[2 * lsifDataAvailable + 1] = (byte)(lsifDataIn >> 8);
                                data[2 * lsifDataAvailable + 0] = (byte)(lsifDataIn & 0xFF);
                                lsifDataAvailable++;
                            }
                        } // while (myFifo.AReady())
                    } // lock(myFifo.SyncRoot)

                    if (Global.Setup.playBack == true)
                    {
                        // Queues exactly the bytes packed in this batch, two per sample.
                        bwp.AddSamples(data, 0, 2 * lsifDataAvailable);
                    }
                }
            }
            // The rig is stopped and closed here, on the acquisition thread, once the loop ends.
            if (this.rig != null)
            {
                this.rig.Stop();
                this.rig.Close();
            }
        }

        /// <summary>
        /// NAudio capture callback. It treats the buffer as 16-bit samples (BytesRecorded / 2 of
        /// them) and writes each into the FIFO under its lock. In simulation mode the captured
        /// audio is ignored and the modulator's audioBlock is fed instead, followed by zeros once
        /// it runs out or when none exists. newData is raised after the lock is released.
        /// </summary>
        void wi_DataAvailable(object sender, WaveInEventArgs e)
        {
            lock (myFifo.SyncRoot)
            {
                for (int i = 0; i < (e.BytesRecorded / 2); i++)
                {
                    if (Global.Setup.simulation == true)
                    {
                        if (myModulator.audioBlock != null)
                        {
                            if (indexChirp < myModulator.audioBlock.Length)
                            {
                                myFifo.Write(myModulator.audioBlock[indexChirp]);
                                indexChirp++;
                            }
                            else
                            {
                                myFifo.Write(0);
                            }
                        }
                        else
                        {
                            myFifo.Write(0);
                        }
                    }
                    else
                    {
                        // Reads the two bytes at 2·i as one Int16 sample.
                        myFifo.Write(BitConverter.ToInt16(e.Buffer, 2 * i));
                    }
                }
            }
            newData = true;
        }

        /// <summary>
        /// Creates the capture and output devices for the configured format and routes output
        /// through a BufferedWaveProvider, which the acquisition loop fills when playBack is on.
        /// </summary>
        private void WaveInStart()
        {
            wo = new WaveOut();
            wi = new WaveIn();
            // 8000, 16000, 44100, 
            wi.WaveFormat = new WaveFormat(Global.Setup.sampleRate, Global.Setup.bits, Global.Setup.channels);
            bwp = new BufferedWaveProvider(wi.WaveFormat);
            // With this set, samples that do not fit in the buffer are dropped instead of raising
            // an exception.
            bwp.DiscardOnBufferOverflow = true;
            newData = false;
            bwp.ClearBuffer();
            wo.Init(bwp);
            wi.StartRecording();
            wo.Play();
            indexChirp = 0;
            // The callback is attached after recording starts.
            wi.DataAvailable += wi_DataAvailable;
        }

        /// <summary>
        /// Restarts capture and output on the existing devices, so it relies on the objects from
        /// WaveInStart not having been disposed by WaveInStop.
        /// </summary>
        private void WaveInResume()
        {
            newData = false;
            indexChirp = 0;
            bwp.ClearBuffer();
            wi.StartRecording();
            wo.Resume();
        }

        /// <summary>
        /// Stops and disposes both devices and detaches the callback; WaveInStart must run again
        /// before the next capture.
        /// </summary>
        private void WaveInStop()
        {
            newData = false;
            wi.StopRecording();
            wo.Pause();
            bwp.ClearBuffer();
            wi.Dispose();
            wo.Dispose();
            wi.DataAvailable -= wi_DataAvailable;
        }

        /// <summary>
        /// Sets the non-external setables to their defaults
        /// </summary>
        public void SetToDefaultsRadioEntry()
        {
            // These values only fill NonSetup until a rig connection supplies real readings.
            NonSetup.frequency = 7100000; // Just a good guess
            NonSetup.rfPower = 5;
            NonSetup.SNR = "---";
            NonSetup.THR = "---";
            NonSetup.DeltaF = "---";
            NonSetup.mode = "USB";
            NonSetup.bandWidth = 3000;

            // runtime Properties        
            NonSetup.programState = Global.ProgramStates.startup;
            NonSetup.messageRX = null;
        }

        private void SetablesChanged(object sender, PropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Reacts to NonSetup property changes. The connected state enables the send controls,
        /// starts the high-priority acquisition thread and then the audio devices; the disconnected
        /// state disables them, stops audio and signals the loop to end. Any state other than ready
        /// disables the send controls first.
        /// </summary>
        private void NonSetablesChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "programState")
            {
                if (NonSetup.programState != Global.ProgramStates.ready)
                {
                    sendButton.Enabled = false;
                    sendCQButton.Enabled = false;
                    chatTextBox.Enabled = false;
                }
                if (NonSetup.programState == Global.ProgramStates.connected)
                {
                    sendButton.Enabled = true;
                    sendCQButton.Enabled = true;
                    chatTextBox.Enabled = true;
                    connectButton.Text = "Disconnect";
                    // A new thread is created on each connect, because the previous one ends when
                    // it is aborted.
                    this.AcqThread = new Thread(this.AcqusitionMethod);
                    this.AcqThread.Priority = ThreadPriority.Highest;
                    this.AcqThread.Start();
                    while (!AcqThread.IsAlive) ;
                    // Audio starts only after the spin above sees the acquisition thread alive.
                    this.WaveInStart();
                }
                if (NonSetup.programState == Global.ProgramStates.disconnected)
                {
                    sendButton.Enabled = false;
                    sendCQButton.Enabled = false;
                    chatTextBox.Enabled = false;
                    connectButton.Text = "Connect";
                    this.WaveInStop();
                    this.acqThreadIsAborting = true;
                }
            }
            // Appends each decoded message right-aligned and protected, with the background colour
            // reflecting the checksum and decode results.
            if (args.PropertyName == "messageRX")
            {
                int textLength = richTextBox2.Text.Length;
                string appendText = NonSetup.messageRX;
                // Trailing NUL characters are dropped so the selected range covers only the text
                // shown.
                appendText = appendText.TrimEnd('\0');
                richTextBox2.AppendText(appendText);
                richTextBox2.Select(textLength, appendText.Count());
                richTextBox2.SelectionAlignment = HorizontalAlignment.Right;
                // color the messages
                richTextBox2.SelectionBackColor = Color.White;
                if (Global.Setup.isCheckSum == true)
                {
                    if (myDemodulator.checksum != 0)
                    {
                        richTextBox2.SelectionBackColor = Color.LightYellow;
                    }
                    else
                    {
                        richTextBox2.SelectionBackColor = Color.White;
                    }
                }
                // This test sets the colour in both branches, so it decides the final background
                // whatever the checksum test chose.
                if (!Global.DecodeResult)
                {
                    richTextBox2.SelectionBackColor = Color.LightYellow;
                }
                else
                {
                    richTextBox2.SelectionBackColor = Color.White;
                }

                richTextBox2.SelectionProtected = true;
                appendText = richTextBox2.SelectedText;
                richTextBox2.ScrollToCaret();
            }
        }

        private bool toggleFlag = true;

        /// <summary>
        /// Echoes the chat box text into the pane with alternating alignment on each call
        /// (toggleFlag), clears the box, and returns the text's ASCII bytes as a BitArray, or null
        /// when the text is empty.
        /// </summary>
        private BitArray TextToBit()
        {
            BitArray result = null;
            if (toggleFlag == true)
            {
                richTextBox2.SelectionAlignment = HorizontalAlignment.Left;
            }
            else
            {
                richTextBox2.SelectionBackColor = Color.White;
                richTextBox2.SelectionColor = Color.Black;
                richTextBox2.SelectionAlignment = HorizontalAlignment.Right;
            }
            string strChatText = chatTextBox.Text;
            chatTextBox.Text.Replace("\n", "").Replace("\r", "");
            richTextBox2.SelectionStart = richTextBox2.Text.Length;
            richTextBox2.AppendText(strChatText + "\n");
            richTextBox2.SelectionLength = chatTextBox.Text.Length;
            chatTextBox.Clear();
            chatTextBox.Focus();
            this.richTextBox2.ScrollToCaret();
            toggleFlag = !toggleFlag;
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(strChatText);
            if (bytes.Length > 0)
            {
                result = new BitArray(bytes);
            }
            return result;
        }

        /// <summary>
        /// Sends s as symbol audio. With no file name it waits for radioBusy to clear, takes the
        /// flag, keys PTT and waits 200 ms before playing, then unkeys and releases the flag. With
        /// a file name it skips the rig and the flag. An empty string returns at once.
        /// </summary>
        private void TransmitData(string s, string wavFilename)
        {
            if (s.Length < 1)
            {
                return;
            }
            if (wavFilename == null)
            {
                // wait for transmission to finish
                do { } while (radioBusy == true);
                // The empty loop above spins until radioBusy is false; the flag is then set under
                // lock(this).
                lock (this)
                {
                    radioBusy = true;
                }
                this.rig.SetPtt(PttMode.On);
                Thread.Sleep(200);
            }
            myModulator.CreateSymbolAudio(s);
            myModulator.PlayAudio(wavFilename);
            if (wavFilename == null)
            {
                this.rig.SetPtt(PttMode.Off);
                lock (this)
                {
                    radioBusy = false;
                }
            }
        }

        /// <summary>
        /// Shows the setup dialog until it returns something other than Retry. OK and Retry both
        /// copy a clone of the edited settings into Global.Setup, rebuild the signal objects and
        /// save the file; any other result leaves the settings untouched.
        /// </summary>
        private void Setup()
        {
            FormSetup setup = new FormSetup(Global.Setup);
            DialogResult result;
            do
            {
                result = setup.ShowDialog();
                if (result == DialogResult.Retry || result == DialogResult.OK)
                {
                    // Assign the temporary result to the global result
                    Global.Setup = (Setables)setup.SetupHolder.Clone();
                    ApplySetupChanges();
                    Global.WriteSetupFile();
                }
            } while (result == DialogResult.Retry);
            setup.Dispose();
        }

        private void panelRadio_Click(object sender, EventArgs e)
        {
            // The rig is stopped while the radio dialog is open and started again after it closes.
            if (NonSetup.programState == Global.ProgramStates.connected || NonSetup.programState == Global.ProgramStates.ready)
            {
                this.rig.Stop();
                this.DisplayFormRadioData();
                this.rig.Start();
            }
            else
            {
                MessageBox.Show(this, Global.LocRM.GetString("strNoCommunications"));
            }
        }

        /// <summary>
        /// Sends only the values the user changed. Mode and bandwidth go together through SetMode,
        /// parsed from the mode string by Enum.Parse. Power is given in watts and converted to
        /// milliwatts for the rig, e.g. 5 W → 5000 mW, using the current NonSetup.mode rather than
        /// the dialog's; 0 W is sent as 0 without conversion.
        /// </summary>
        private void DisplayFormRadioData()
        {
            FormRadioData radioData = new FormRadioData(NonSetup);
            if (radioData.ShowDialog() == DialogResult.OK)
            {
                if (NonSetup.frequency != radioData.NonSetupHolder.frequency)
                {
                    this.rig.SetFrequency(radioData.NonSetupHolder.frequency);
                }
                if (NonSetup.bandWidth != radioData.NonSetupHolder.bandWidth || NonSetup.mode != radioData.NonSetupHolder.mode)
                {
                    RigMode temp = (RigMode)Enum.Parse(typeof(RigMode), radioData.NonSetupHolder.mode);
                    this.rig.SetMode(temp, radioData.NonSetupHolder.bandWidth);
                }
                if (NonSetup.rfPower != radioData.NonSetupHolder.rfPower)
                {
                    RigMode temp = (RigMode)Enum.Parse(typeof(RigMode), NonSetup.mode);
                    value_t rf;
                    rf.i = 0;
                    if (radioData.NonSetupHolder.rfPower == 0)
                    {
                        rf.f = 0;
                    }
                    else
                    {
                        rf.f = this.rig.Milliwatt2power((uint)(radioData.NonSetupHolder.rfPower * 1000), NonSetup.frequency, temp);
                    }
                    this.rig.SetLevel(RigLevel.RFPower, rf);
                }
            }
            radioData.Dispose();
        }

        /// <summary>
        /// Rebuilds the noise source, chirps and modulator from the new settings; the demodulator
        /// picks up the new chirps at the next connect, when AcqusitionMethod builds it.
        /// </summary>
        private void ApplySetupChanges()
        {
            this.Text = "LongChat  (" + Global.Setup.rigModel + ")";  // Global setup for program title
            int noiseLength, valuesRequiredForPeterC;
            if (Global.Setup.noiseStdDve == 0)
            {
                noiseLength = Global.Setup.sampleRate / Global.Setup.chirpRate;
            }
            else
            {
                noiseLength = 6000 / Global.Setup.chirpRate; // bw = 2 * Global.Setup.f1
            }
            // With a sample rate of 8000 and f1 of 1000 this is 8000 / 2000 = 4.
            valuesRequiredForPeterC = Global.Setup.sampleRate / (2 * Global.Setup.f1);
            myNoise = new Noise(noiseLength, valuesRequiredForPeterC, Global.Setup.noiseMean, Global.Setup.noiseStdDve);
            myChirps = new Chirps(Global.Setup.sampleRate, Global.Setup.chirpRate, Global.Setup.f0, Global.Setup.f1);
            myModulator = new Modulator(myChirps, Global.Setup.bitsPerSymbol, Global.Setup.dataOnlyBL);
            SetPrimPoly();
        }

        /// <summary>
        /// Symbol widths from 2 to 8 bits each get their own constant; any other width throws,
        /// leaving Global.PrimPoly at 0.
        /// </summary>
        private void SetPrimPoly()
        {
            Global.PrimPoly = 0;
            switch (Global.Setup.bitsPerSymbol)
            {
                case 2: Global.PrimPoly = 0x07; break;
                case 3: Global.PrimPoly = 0x0b; break;
                case 4: Global.PrimPoly = 0x13; break;
                case 5: Global.PrimPoly = 0x25; break;
                case 6: Global.PrimPoly = 0x43; break;
                case 7: Global.PrimPoly = 0x83; break;
                case 8: Global.PrimPoly = 0x11d; break;
                default: throw new Exception("Unsupported number of bits");
            }
        }

        /// <summary>
        /// Toggles the connection. When already connected it only sets the disconnected state.
        /// Otherwise it checks that a port is chosen and present, opens and starts the rig, and
        /// binds the display labels. Any RigException is shown and aborts the connect.
        /// </summary>
        private void ConnectToRig()
        {
            if (connectButton.Text == "Disconnect")
            {
                // The acquisition loop stops and closes the rig as it exits.
                NonSetup.programState = Global.ProgramStates.disconnected;
                return;
            }
            string portName = Global.Setup.portName;
            if (portName == "<none>")
            {
                MessageBox.Show(this, Global.LocRM.GetString("strNoPortSelected"));
                return;
            }

            // The chosen name must be among the serial ports the system reports.
            string[] sPortList = System.IO.Ports.SerialPort.GetPortNames();
            if (sPortList != null)
            {
                if (!sPortList.AsQueryable().Contains(portName))
                {
                    MessageBox.Show(this, Global.LocRM.GetString("strPortSelectedDoesNotExist"));
                    return;
                }
            }
            else
            {
                MessageBox.Show(this, Global.LocRM.GetString("strNoPortExists"));
                return;
            }
            String rigTypeName = Global.Setup.rigModel;
            try
            {
                rig = new Rig(rigTypeName, 2000);
                rig.Open(portName);
                rig.Start();
            }
            catch (RigException ex)
            {
                MessageBox.Show(this, Global.LocRM.GetString("strCanNotInitRig") + ex.Message);
                return;
            }
            this.BindToRigMainScreen();
            // The connected handler starts the thread and audio. Switching straight to ready then
            // leaves the send controls enabled, because the handler disables them only for states
            // other than ready.
            NonSetup.programState = Global.ProgramStates.connected;
            NonSetup.programState = Global.ProgramStates.ready;
        }

        /// <summary>
        /// Rebinds each display label to its NonSetup property. Clearing first lets this run on
        /// every connect, since a second binding to the same Text property would throw.
        /// </summary>
        private void BindToRigMainScreen()
        {
            this.labelFrequency.DataBindings.Clear();
            this.labelFrequency.DataBindings.Add("Text", this.NonSetup, "frequency", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelFrequency.DataBindings[0].FormatString = @"#,##0.";
            this.labelModulation.DataBindings.Clear();
            this.labelModulation.DataBindings.Add("Text", this.NonSetup, "mode", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelRFpower.DataBindings.Clear();
            this.labelRFpower.DataBindings.Add("Text", this.NonSetup, "rfPower", true, DataSourceUpdateMode.OnPropertyChanged);
            // E.g. rfPower 5 shows as "5.0 W", with culture-specific separators.
            this.labelRFpower.DataBindings[0].FormatString = @"#,##0.0 W";
            this.labelSNR.DataBindings.Clear();
            this.labelSNR.DataBindings.Add("Text", this.NonSetup, "SNR", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelTRH.DataBindings.Clear();
            this.labelTRH.DataBindings.Add("Text", this.NonSetup, "THR", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelDeltaF.DataBindings.Clear();
            this.labelDeltaF.DataBindings.Add("Text", this.NonSetup, "DeltaF", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelBW.DataBindings.Clear();
            this.labelBW.DataBindings.Add("Text", this.NonSetup, "bandWidth", true, DataSourceUpdateMode.OnPropertyChanged);
            this.labelBW.DataBindings[0].FormatString = @",## Hz";
        }

        /// <summary>
        /// Reads frequency, mode, bandwidth and RF power from the rig into NonSetup; the power
        /// level is converted to milliwatts and divided by 1000 to give watts.
        /// </summary>
        private void GetRadioData(Rig rig)
        {
            NonSetup.frequency = Convert.ToInt32(rig.GetFrequency());
            long tempWidth = 0;
            RigMode mode = rig.GetMode(ref tempWidth);
            NonSetup.mode = mode.ToString();
            NonSetup.bandWidth = Convert.ToInt32(tempWidth);
            value_t rfPower = default(value_t);
            rig.GetLevel(RigLevel.RFPower, ref rfPower);
            NonSetup.rfPower = rig.Power2Milliwatt(rfPower.f, NonSetup.frequency, mode) / 1000.0;
        }

        public delegate bool delegateGetRadioData(Rig rig, NonSetables NonSetup);

        /// <summary>
        /// Same reads as GetRadioData, but each NonSetup property is written only when it differs,
        /// and the result is true when at least one differed.
        /// </summary>
        private bool GetRadioDataTreadSafe(Rig rig, NonSetables NonSetup)
        {
            // returns true when something is changed
            bool changed = false;
            int lastFreq = Convert.ToInt32(rig.GetFrequency());
            if (NonSetup.frequency != lastFreq)
            {
                NonSetup.frequency = lastFreq;
                changed = true;
            }
            long tempWidth = 0;
            RigMode mode = rig.GetMode(ref tempWidth);
            string lastMode = mode.ToString();
            if (NonSetup.mode != lastMode)
            {
                NonSetup.mode = lastMode;
                changed = true;
            }
            // lastFreq is reused here to hold the bandwidth.
            lastFreq = Convert.ToInt32(tempWidth);
            if (NonSetup.bandWidth != lastFreq)
            {
                NonSetup.bandWidth = lastFreq;
                changed = true;
            }
            value_t rfPower = default(value_t);
            rig.GetLevel(RigLevel.RFPower, ref rfPower);
            double rfPowerdB = rig.Power2Milliwatt(rfPower.f, NonSetup.frequency, mode) / 1000.0;
            if (NonSetup.rfPower != rfPowerdB)
            {
                NonSetup.rfPower = rfPowerdB;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Returns null when mode, bandwidth and power all pass; otherwise it concatenates the
        /// matching localized warnings. Adding to a null string in C# yields the appended text, so
        /// mode "AM" with width 2400 gives strInvalidMode + "\n" + strInvalidBW. A result with only
        /// later warnings starts with "\n".
        /// </summary>
        private string CheckReadyWarning()
        {
            string result = null;
            if (NonSetup.mode != "USB" && NonSetup.mode != "LSB" && NonSetup.mode != "PacketUSB" && NonSetup.mode != "PacketLSB")
            {
                result += Global.LocRM.GetString("strInvalidMode");
            }
            if (NonSetup.bandWidth != 3000)
            {
                result += "\n" + Global.LocRM.GetString("strInvalidBW");
            }
            // Powers up to 5.1 W pass.
            if (NonSetup.rfPower > 5.1)
            {
                result += "\n" + Global.LocRM.GetString("strInvalidRFPower");
            }
            return result;
        }

        /// <summary>
        /// This stops the sound devices if connected and signals the acquisition loop. The rig is
        /// closed when that loop exits.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (connectButton.Text == "Disconnect")
            {
                this.WaveInStop();
            }
            this.acqThreadIsAborting = true;
        }

        /// <summary>
        /// Runs on its own thread started by SendText: plays the prepared block audio, unkeys PTT,
        /// then clears Global.isTxOn so the acquisition loop resumes reception.
        /// </summary>
        public void PlayMethod()
        {
            this.myModulator.PlayAudio(null);
            try
            {
                this.rig.SetPtt(PttMode.Off);
            }
            catch (Exception ex)
            {
                // A PTT failure is shown, but isTxOn is still cleared below.
                MessageBox.Show("SendTextOff: " + ex.Message);
            }
            Global.isTxOn = false;
        }

        private void About()
        {
            AboutForm aboutBox = new AboutForm(Global.LocRM, progVersion.ToString());
            // Set release or test version on the FormAbout.cs
            aboutBox.Text = "Release Version";

            aboutBox.ShowDialog();
            aboutBox.Dispose();
        }

        /// <summary>
        /// Stops the rig, echoes textTX into the pane as a left-aligned white-on-black line, keys
        /// PTT, builds the block audio and hands playback to PlayMethod on a new thread, then
        /// restarts the rig. Empty text skips all of this except clearing the box and the
        /// stop/start of the rig.
        /// </summary>
        private void SendText()
        {
            rig.Stop();
            if (textTX.Length > 0)
            {
                // Starts the echoed line on a fresh line when the pane does not already end in a
                // newline.
                if ((richTextBox2.Text.Length > 0) && (richTextBox2.Text[richTextBox2.Text.Length - 1] != '\n'))
                {
                    this.richTextBox2.AppendText("\n");
                }

                int textLength = richTextBox2.Text.Length;
                string appendText = textTX + "\n";
                richTextBox2.AppendText(appendText);
                richTextBox2.Select(textLength, appendText.Count());
                richTextBox2.SelectionAlignment = HorizontalAlignment.Left;
                richTextBox2.SelectionBackColor = Color.Black;
                richTextBox2.SelectionColor = Color.White;
                richTextBox2.SelectionProtected = true;
                richTextBox2.ScrollToCaret();

                // The FIFO lock is held across the 500 ms pause and the audio build, so the
                // capture callback blocks meanwhile; the FIFO is reset before release, so samples
                // from before the send are discarded.
                lock (myFifo.SyncRoot)
                {
                    indexChirp = 0;
                    try
                    {
                        this.rig.SetPtt(PttMode.On);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("SendTextOn: " + ex.Message);
                    }
                    Global.isTxOn = true;
                    Thread.Sleep(500);
                    // appendText carries the trailing newline added above, so that newline is
                    // modulated too.
                    myModulator.CreateBlockAudio(appendText);
                    Thread t = new Thread(this.PlayMethod);
                    t.Start();
                    if (listAnalysisData != null)
                    {
                        listAnalysisData.Clear();
                    }
                    this.collectAnalysisData = true;
                    myFifo.Reset();
                }
            }

            chatTextBox.Clear();
            chatTextBox.Focus();
            rig.Start();
        }

        /// <summary>
        /// Dispatches every toolbar and form button by comparing sender, showing the wait cursor
        /// for the duration.
        /// </summary>
        private void ToolButtonHandler(object sender, EventArgs e)
        {
            Cursor saveCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            if (sender == setupButton)
            {
                this.Setup();
            }
            else if (sender == analysisButton)
            {
                if (listAnalysisData != null)
                {
                    if (listAnalysisData.Count > 0)
                    {
                        FormAnalysis analysisBox = new FormAnalysis(listAnalysisData, testBitsArray);
                        analysisBox.ShowDialog();
                        analysisBox.Dispose();
                    }
                }
            }
            else if (sender == aboutButton)
            {
                this.About();
            }
            else if (sender == connectButton)
            {
                ConnectToRig();
                chatTextBox.Clear();
                chatTextBox.Focus();
            }
            else if (sender == sendButton)
            {
                // The signal figures are reset to "---" before every send, since they describe the
                // last received block.
                NonSetup.SNR = "---";
                NonSetup.THR = "---";
                NonSetup.DeltaF = "---";
                this.SendText();
            }
            else if (sender == sendCQButton)
            {
                NonSetup.SNR = "---";
                NonSetup.THR = "---";
                NonSetup.DeltaF = "---";
                // With no call sign textTX is empty, so SendText transmits nothing.
                if (Global.Setup.callSign == null)
                {
                    MessageBox.Show(this, Global.LocRM.GetString("strEnterCallSign"));
                    this.textTX = "";
                }
                else
                {
                    this.textTX = "CQ CQ " + Global.Setup.callSign;
                }
                this.SendText();
            }

            this.Cursor = saveCursor;
        }

        private void panelRadio_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void panelRadio_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // Shows a notice only when not connected or ready; otherwise nothing happens.
            if (NonSetup.programState != Global.ProgramStates.connected && NonSetup.programState != Global.ProgramStates.ready)
            {
                MessageBox.Show(this, Global.LocRM.GetString("strNoCommunications"));
            }
        }

        /// <summary>
        /// Designer container, disposed in Dispose when non-null.
        /// </summary>
        private IContainer components = null;

        private Panel panelRadio;
        private Label labelFrequency;
        private Label labelSNR;
        private Label label10;
        private Label labelRFpower;
        private Label labelKHz;
        private Label labelBW;
        private Label labelModulation;
        private RichTextBox chatTextBox;
        private Button sendButton;
        private RichTextBox richTextBox2;
        private ToolStrip toolStrip1;
        private ToolStripButton setupButton;
        private Button connectButton;
        private Label labelStatus;
        private Label label1;
        private ToolStripButton analysisButton;
        private Button sendCQButton;
        private ToolStripButton aboutButton;
        private Label labelTRH;
        private Label label3;
        private Label labelDeltaF;
        private Label label4;
        private Button buttonRefresh;
        private delegate void intDelegate(Int32 a);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose; the base class then
            // frees the window.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.panelRadio = new System.Windows.Forms.Panel();
            this.labelDeltaF = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelTRH = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelSNR = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.labelRFpower = new System.Windows.Forms.Label();
            this.labelKHz = new System.Windows.Forms.Label();
            this.labelBW = new System.Windows.Forms.Label();
            this.labelModulation = new System.Windows.Forms.Label();
            this.labelFrequency = new System.Windows.Forms.Label();
            this.chatTextBox = new System.Windows.Forms.RichTextBox();
            this.sendButton = new System.Windows.Forms.Button();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.setupButton = new System.Windows.Forms.ToolStripButton();
            this.aboutButton = new System.Windows.Forms.ToolStripButton();
            this.analysisButton = new System.Windows.Forms.ToolStripButton();
            this.connectButton = new System.Windows.Forms.Button();
            this.sendCQButton = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.panelRadio.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRadio
            // 
            this.panelRadio.BackColor = System.Drawing.Color.Black;
            this.panelRadio.Controls.Add(this.labelDeltaF);
            this.panelRadio.Controls.Add(this.label4);
            this.panelRadio.Controls.Add(this.labelTRH);
            this.panelRadio.Controls.Add(this.label3);
            this.panelRadio.Controls.Add(this.labelStatus);
            this.panelRadio.Controls.Add(this.label1);
            this.panelRadio.Controls.Add(this.labelSNR);
            this.panelRadio.Controls.Add(this.label10);
            this.panelRadio.Controls.Add(this.labelRFpower);
            this.panelRadio.Controls.Add(this.labelKHz);
            this.panelRadio.Controls.Add(this.labelBW);
            this.panelRadio.Controls.Add(this.labelModulation);
            this.panelRadio.Controls.Add(this.labelFrequency);
            this.panelRadio.ForeColor = System.Drawing.Color.White;
            this.panelRadio.Location = new System.Drawing.Point(493, 58);
            this.panelRadio.Margin = new System.Windows.Forms.Padding(4);
            this.panelRadio.Name = "panelRadio";
            this.panelRadio.Size = new System.Drawing.Size(487, 220);
            this.panelRadio.TabIndex = 1;
            this.panelRadio.Click += new System.EventHandler(this.panelRadio_Click);
            this.panelRadio.MouseEnter += new System.EventHandler(this.panelRadio_MouseEnter);
            this.panelRadio.MouseLeave += new System.EventHandler(this.panelRadio_MouseLeave);
            // 
            // labelDeltaF
            // 
            this.labelDeltaF.AutoSize = true;
            this.labelDeltaF.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelDeltaF.Location = new System.Drawing.Point(242, 174);
            this.labelDeltaF.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDeltaF.Name = "labelDeltaF";
            this.labelDeltaF.Size = new System.Drawing.Size(27, 20);
            this.labelDeltaF.TabIndex = 15;
            this.labelDeltaF.Text = "---";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label4.Location = new System.Drawing.Point(212, 174);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 20);
            this.label4.TabIndex = 14;
            this.label4.Text = "ΔF";
            // 
            // labelTRH
            // 
            this.labelTRH.AutoSize = true;
            this.labelTRH.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelTRH.Location = new System.Drawing.Point(377, 174);
            this.labelTRH.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTRH.Name = "labelTRH";
            this.labelTRH.Size = new System.Drawing.Size(27, 20);
            this.labelTRH.TabIndex = 13;
            this.labelTRH.Text = "---";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label3.Location = new System.Drawing.Point(332, 174);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 20);
            this.label3.TabIndex = 12;
            this.label3.Text = "THR";
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelStatus.Location = new System.Drawing.Point(43, 174);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(39, 20);
            this.labelStatus.TabIndex = 11;
            this.labelStatus.Text = "-----";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label1.Location = new System.Drawing.Point(28, 174);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(21, 20);
            this.label1.TabIndex = 10;
            this.label1.Text = "...";
            // 
            // labelSNR
            // 
            this.labelSNR.AutoSize = true;
            this.labelSNR.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelSNR.Location = new System.Drawing.Point(374, 116);
            this.labelSNR.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSNR.Name = "labelSNR";
            this.labelSNR.Size = new System.Drawing.Size(27, 20);
            this.labelSNR.TabIndex = 8;
            this.labelSNR.Text = "---";
            this.labelSNR.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label10.Location = new System.Drawing.Point(332, 116);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(44, 20);
            this.label10.TabIndex = 7;
            this.label10.Text = "SNR";
            this.label10.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // labelRFpower
            // 
            this.labelRFpower.AutoSize = true;
            this.labelRFpower.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelRFpower.Location = new System.Drawing.Point(240, 116);
            this.labelRFpower.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRFpower.MinimumSize = new System.Drawing.Size(79, 20);
            this.labelRFpower.Name = "labelRFpower";
            this.labelRFpower.Size = new System.Drawing.Size(79, 20);
            this.labelRFpower.TabIndex = 5;
            this.labelRFpower.Text = "POWER";
            this.labelRFpower.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelRFpower.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // labelKHz
            // 
            this.labelKHz.AutoSize = true;
            this.labelKHz.Location = new System.Drawing.Point(400, 55);
            this.labelKHz.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelKHz.Name = "labelKHz";
            this.labelKHz.Size = new System.Drawing.Size(25, 17);
            this.labelKHz.TabIndex = 3;
            this.labelKHz.Text = "Hz";
            this.labelKHz.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // labelBW
            // 
            this.labelBW.AutoSize = true;
            this.labelBW.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelBW.Location = new System.Drawing.Point(141, 116);
            this.labelBW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBW.MinimumSize = new System.Drawing.Size(83, 20);
            this.labelBW.Name = "labelBW";
            this.labelBW.Size = new System.Drawing.Size(83, 20);
            this.labelBW.TabIndex = 2;
            this.labelBW.Text = "FILTER";
            this.labelBW.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelBW.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // labelModulation
            // 
            this.labelModulation.AutoSize = true;
            this.labelModulation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelModulation.Location = new System.Drawing.Point(24, 116);
            this.labelModulation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelModulation.MinimumSize = new System.Drawing.Size(104, 20);
            this.labelModulation.Name = "labelModulation";
            this.labelModulation.Size = new System.Drawing.Size(104, 20);
            this.labelModulation.TabIndex = 1;
            this.labelModulation.Text = "MODE";
            this.labelModulation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelModulation.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // labelFrequency
            // 
            this.labelFrequency.AutoSize = true;
            this.labelFrequency.BackColor = System.Drawing.Color.Black;
            this.labelFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 27.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.labelFrequency.Location = new System.Drawing.Point(101, 26);
            this.labelFrequency.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFrequency.Name = "labelFrequency";
            this.labelFrequency.Size = new System.Drawing.Size(177, 54);
            this.labelFrequency.TabIndex = 0;
            this.labelFrequency.Text = "--.---.---";
            this.labelFrequency.Click += new System.EventHandler(this.panelRadio_Click);
            // 
            // chatTextBox
            // 
            this.chatTextBox.Enabled = false;
            this.chatTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.chatTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.chatTextBox.Location = new System.Drawing.Point(72, 361);
            this.chatTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.chatTextBox.Name = "chatTextBox";
            this.chatTextBox.Size = new System.Drawing.Size(343, 68);
            this.chatTextBox.TabIndex = 3;
            this.chatTextBox.Text = "Type here";
            // 
            // sendButton
            // 
            this.sendButton.Enabled = false;
            this.sendButton.ForeColor = System.Drawing.Color.Black;
            this.sendButton.Location = new System.Drawing.Point(461, 361);
            this.sendButton.Margin = new System.Windows.Forms.Padding(4);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(100, 28);
            this.sendButton.TabIndex = 4;
            this.sendButton.Text = "Send ";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // richTextBox2
            // 
            this.richTextBox2.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.richTextBox2.Location = new System.Drawing.Point(72, 58);
            this.richTextBox2.Margin = new System.Windows.Forms.Padding(4);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.ReadOnly = true;
            this.richTextBox2.Size = new System.Drawing.Size(343, 261);
            this.richTextBox2.TabIndex = 5;
            this.richTextBox2.Text = "";
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setupButton,
            this.aboutButton,
            this.analysisButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1067, 27);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // setupButton
            // 
            this.setupButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.setupButton.Image = ((System.Drawing.Image)(resources.GetObject("setupButton.Image")));
            this.setupButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.setupButton.Name = "setupButton";
            this.setupButton.Size = new System.Drawing.Size(29, 24);
            this.setupButton.Text = "Setup";
            this.setupButton.ToolTipText = "Setup";
            this.setupButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // aboutButton
            // 
            this.aboutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.aboutButton.Image = ((System.Drawing.Image)(resources.GetObject("aboutButton.Image")));
            this.aboutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.aboutButton.Name = "aboutButton";
            this.aboutButton.Size = new System.Drawing.Size(29, 24);
            this.aboutButton.Text = "About";
            this.aboutButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // analysisButton
            // 
            this.analysisButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.analysisButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.analysisButton.ForeColor = System.Drawing.Color.Black;
            this.analysisButton.Image = ((System.Drawing.Image)(resources.GetObject("analysisButton.Image")));
            this.analysisButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.analysisButton.Name = "analysisButton";
            this.analysisButton.Size = new System.Drawing.Size(29, 24);
            this.analysisButton.Text = "A";
            this.analysisButton.ToolTipText = "Analysis";
            this.analysisButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // connectButton
            // 
            this.connectButton.ForeColor = System.Drawing.Color.Black;
            this.connectButton.Location = new System.Drawing.Point(880, 401);
            this.connectButton.Margin = new System.Windows.Forms.Padding(4);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(100, 28);
            this.connectButton.TabIndex = 7;
            this.connectButton.Text = "Connect";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // sendCQButton
            // 
            this.sendCQButton.Enabled = false;
            this.sendCQButton.ForeColor = System.Drawing.Color.Black;
            this.sendCQButton.Location = new System.Drawing.Point(461, 401);
            this.sendCQButton.Margin = new System.Windows.Forms.Padding(4);
            this.sendCQButton.Name = "sendCQButton";
            this.sendCQButton.Size = new System.Drawing.Size(100, 28);
            this.sendCQButton.TabIndex = 8;
            this.sendCQButton.Text = "CQ";
            this.sendCQButton.UseVisualStyleBackColor = true;
            this.sendCQButton.Click += new System.EventHandler(this.ToolButtonHandler);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Enabled = false;
            this.buttonRefresh.ForeColor = System.Drawing.Color.Black;
            this.buttonRefresh.Location = new System.Drawing.Point(880, 361);
            this.buttonRefresh.Margin = new System.Windows.Forms.Padding(4);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(100, 28);
            this.buttonRefresh.TabIndex = 9;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Visible = false;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1067, 491);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.sendCQButton);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.richTextBox2);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(this.chatTextBox);
            this.Controls.Add(this.panelRadio);
            this.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "  LongChat";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.panelRadio.ResumeLayout(false);
            this.panelRadio.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
