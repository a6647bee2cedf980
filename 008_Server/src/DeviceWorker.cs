using System;
using System.Threading;
using System.Text;

partial class DeviceWorker
{
    // bevat de info die nodig is om een device te lezen

    // ================
    // de afstand in bytes tussen het begin van de response buffer en het begin van het deel van de buffer waarin de gegevens voor dit device staan
    private int response_buffer_offset_ = 0;

    // ================
    // the device info of this device
    private Device device_;

    // ================
    // the connection manager this device belongs to
    private ConnectionManager comm_;

    // ================
    // current cycle time in ms
    private float cycle_ms;
    // average cycle time in ms
    private float cycle_ms_avg;
    // minimum cycle time in ms
    private float cycle_ms_min;
    // maximum cycle time in ms
    private float cycle_ms_max;
    // total number of read request errors
    private uint read_errors;

    // ================
    // pointer to the response vector used by the given module
    unsafe private sbyte* response_vector_;

    // ================
    // set when the device has to be refreshed
    bool dirty_;

    // ================
    // connection with the remote device
    CspConnection connection_;

    // ================
    // set when the thread has to stop
    bool thread_cancelled_ = false;
    // the thread that does the polling of the remote device
    Thread main_thread_ = null;
    // the signal used to pause the thread if nececessary
    AutoResetEvent pause_;

    int _channels_;

    // ================
    // array of request info
    Plc5ErrorInfo[] requests_ = null;

    // ================
    // signals of the tolerant ring
    Signal[] tolerant_ = null;
    // signals of the intolerant ring
    Signal[] intolerant_ = null;

    // ================
    // contains data mappings for the tolerant ring
    DataMapping[] tol_mappings_ = null;
    // contains data mappings for the intolerant ring
    DataMapping[] intol_mappings_ = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceWorker"/> class.
    /// </summary>
    /// <param name="param_device">The param_device.</param>
    /// <param name="param_thread">The param_thread.</param>
    public DeviceWorker(Device param_device, ConnectionManager param_thread)
    {
        device_ = param_device;
        comm_ = param_thread;

        cycle_ms = 0.0f;
        cycle_ms_avg = 0.0f;
        cycle_ms_min = float.MaxValue;
        cycle_ms_max = 0.0f;
        read_errors = 0;

        dirty_ = false;
        connection_ = null;
        _channels_ = 0;

        requests_ = null;
        intolerant_ = new Signal[0];
        intol_mappings_ = new DataMapping[0];
        tolerant_ = new Signal[0];
        tol_mappings_ = new DataMapping[0];

        thread_cancelled_ = false;
        main_thread_ = null;
        pause_ = null;
    }
    /// <summary>
    /// 开始此实例。
    /// </summary>
    public void StartThread()
    {
        if (_channels_ != 0)
        {

            thread_cancelled_ = false;

            pause_ = new AutoResetEvent(false);
            Thread _thread_param = new Thread(new ThreadStart(this.Run));
            main_thread_ = _thread_param;

            main_thread_.ApartmentState = ApartmentState.MTA;
            main_thread_.Priority = ThreadPriority.Highest;
            main_thread_.Name = "AB ethernet thread for " + device_.GetAddress();
            main_thread_.Start();
        }
    }
    /// <summary>
    /// 停止此实例。
    /// </summary>
    public void StopThread()
    {
        if (main_thread_ != null)
        {
            AppLog.LogInfo("Cleaning up connection with device {0} : {1}", device_.GetAddress(), ((ModuleBase)device_).ModuleNr);

            thread_cancelled_ = true;

            pause_.Set();
            main_thread_.Join();

            main_thread_ = null;
            pause_.Close();
            pause_ = null;

            cycle_ms = 0.0f;
            cycle_ms_avg = 0.0f;
            cycle_ms_min = 0.0f;
            cycle_ms_max = 0.0f;
            read_errors = 0;
        }
    }
    /// <summary>
    /// Gets the device.
    /// </summary>
    public Device Device
    {
        get
        {
            return device_;
        }
    }

    /// <summary>
    /// Gets the signals of the tolerant or intolerant ring.
    /// </summary>
    /// <param name="param_tol">if set to <c>true</c> [param_tol].</param>
    /// <returns></returns>
    // copieer de opgevraagde signalen uit de response buffer
    public unsafe Signal[] GetSignals(bool param_tol)
    {
        if (param_tol)
        {
            for (int _counter = 0; _counter < tol_mappings_.Length; _counter++)
            {
                tol_mappings_[_counter].ReadValue(response_vector_ + response_buffer_offset_);
            }

            return tolerant_;
        }

        for (int _counter = 0; _counter < intol_mappings_.Length; _counter++)
        {
            intol_mappings_[_counter].ReadValue(response_vector_ + response_buffer_offset_);
        }

        return intolerant_;
    }

    /// <summary>
    /// Creates the cycle statistics.
    /// </summary>
    /// <returns></returns>
    public DeviceStatistics CreateStatistics()
    {
        DeviceStatistics _cycle_i = new DeviceStatistics(device_.GetAddress());

        _cycle_i.ReadErrors = read_errors;
        _cycle_i.ActCycle = (int)(double) cycle_ms;
        _cycle_i.AvgCycle = (int)(double)cycle_ms_avg;
        _cycle_i.MinCycle = (int)(double)cycle_ms_min;
        _cycle_i.MaxCycle = (int)(double)cycle_ms_max;

        return _cycle_i;
    }

    /// <summary>
    /// Marks the device as dirty.
    /// </summary>
    public void MarkDirty()
    {
        dirty_ = true;
    }

    // schrijf de lijst van data requests naar de log
    private void LogRequests()
    {
        StringBuilder _text = new StringBuilder();
        _text.Append("Printout of data requests\r\n********************************************\r\n");
        _text.AppendFormat("IP Address = {0}\tModule = {1}\tentries = {2}\r\n", device_.GetAddress(), ((ModuleBase)device_).ModuleNr, requests_.Length);

        object[] _params = new object[5];

        for (int _counter = 0; _counter < requests_.Length; _counter++)
        {
            Plc5ErrorInfo _request = requests_[_counter];

            _params[0] = _counter.ToString();
            _params[1] = _request.Code.ToString();
            _params[2] = _request.Offset.ToString();
            _params[3] = _request.Size.ToString();
            _params[4] = _request.Flags.ToString();

            _text.AppendFormat("{0} --> File {1}\tElement {2}\tNrWords {3}\tBufferOffset {4}\r\n", _params);
        }

        _text.Append("********************************************\r\n");
        AppLog.LogInfo(_text.ToString());
    }
}
