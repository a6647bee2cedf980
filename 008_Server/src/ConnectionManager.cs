using System.Collections.Generic;

class ConnectionManager
{
    // ======================
    // de lock die de lijst van devices beschermt
    private object lock_object=null;

    // pointer naar de response buffer
    unsafe private sbyte* _response_buffer_pointer = null;

    // ======================
    // de lijst van devices die aan dit board zijn toegekend
    private List<DeviceWorker> _devices = new List<DeviceWorker>();

    // ======================

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionManager"/> class.
    /// </summary>
    public ConnectionManager()
    {
        lock_object = new object();
    }

    /// <summary>
    /// Starts the threads of all devices.
    /// </summary>
    public void StartAll()
    {
        using (new LockScope(lock_object))
        {
            foreach (DeviceWorker _worker_local in _devices)
            {
                _worker_local.StartThread();
            }
        }
    }

    /// <summary>
    /// Stops all devices and clears the list.
    /// </summary>
    public unsafe void StopAll()
    {
        using (new LockScope(lock_object))
        {
            for (int _local_count = 0; _local_count < _devices.Count; _local_count++)
            {
                try
                {
                    _devices[_local_count].StopThread();
                }
                catch
                {

                }
            }

            _devices.Clear();

            if (_response_buffer_pointer != null)
            {
                NativeMethods.FreeMemory(_response_buffer_pointer);
                _response_buffer_pointer = null;
            }
        }

    }
    /// <summary>
    /// Gets the signals of the specified device.
    /// </summary>
    /// <param name="_id_param">The device ID.</param>
    /// <param name="_tolerance_param">The tolerance.</param>
    /// <returns></returns>
    // vraag de signalen op die geassocieerd zijn met een specifiek device
    public Signal[] GetSignalsByDevice(int _id_param, bool _tolerance_param)
    {
        using (new LockScope(lock_object))
        {
            foreach (DeviceWorker _worker_local in _devices)
            {
                if (((ModuleBase)_worker_local.Device).ModuleNr == _id_param)
                {
                    return _worker_local.GetSignals(_tolerance_param);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the cycle statistics of all devices.
    /// </summary>
    /// <returns></returns>
    public DeviceStatistics[] GetStatistics()
    {
        using (new LockScope(lock_object))
        {
            DeviceStatistics[] devinfo = new DeviceStatistics[_devices.Count];

            for (int len = 0; len < _devices.Count; ++len)
            {
                devinfo[len] = _devices[len].CreateStatistics();
            }

            return devinfo;
        }
    }

    /// <summary>
    /// Marks all devices as dirty.
    /// </summary>
    /// <returns></returns>
    public bool MarkAllDirty()
    {
        using (new LockScope(lock_object))
        {
            for (int i = 0; i < _devices.Count; ++i)
            {
                _devices[i].MarkDirty();
            }
        }

        return true;
    }
}
