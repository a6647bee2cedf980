/*
 * Manages one TCP connection to a camera video server and a background worker thread fed from a
 * request queue. Connect opens the socket, requests and processes the camera status, starts the
 * worker through ResetThread and sends the stream setup. EnqueueRequest then adds SequenceRequest
 * items under queueBlockLock and signals the AutoResetEvent to wake the worker. Disconnect sets
 * closeThread, wakes and joins the worker, then shuts down the socket and empties the queue, so
 * the worker is stopped before the socket it uses is closed.
 */
using CaptureDevice = VideoServerConnection;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

using qualelia.Logging;

internal partial class CamConnection
{
  private CaptureDevice videoServer;
  private Socket videoConnectionSocket;
  private Thread videoDataThread;

  private bool closeThread;
  private AutoResetEvent queuedCameraRequestsArrived;
  private object queueBlockLock;

  private Queue<SequenceRequest> queuedRequests;

  public CamConnection(CaptureDevice videoServer)
  {
    this.videoServer = videoServer;
    videoConnectionSocket = null;
    videoDataThread = null;

    queuedCameraRequestsArrived = new AutoResetEvent(false);
    queuedRequests = new Queue<SequenceRequest>();

    queueBlockLock = new object();
  }

  /// <summary>
  /// Returns true at once if a socket already exists. On any failure, errorMessage gets a localized
  /// text, the socket is closed and set to null, and false is returned. If dispose is true,
  /// Disconnect also stops a worker that was started before the failure.
  /// </summary>
  public bool Connect(ref string errorMessage, bool dispose, IMessageSink sink)
  {
    if(videoConnectionSocket != null) // already connected
      return true;

    try
    {
      videoConnectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      videoConnectionSocket.Connect(videoServer.VideoServerAddress, videoServer.VideoServerPortNr);

      // request camera status
      byte[] bConfirmation = RequestCameraStatus();
      // A null status reply counts as a failure and takes the catch path like any other exception.
      if (bConfirmation == null)
        throw new Exception(ResourceText.GetFormatted1("qualeliaCaptureCAMStatusError", this.videoServer.VideoServerAddress));

      ProcessCameraStatus(bConfirmation, sink);
      // The worker starts only after the status reply has been processed and before the stream
      // setup is sent.
      ResetThread();

      CameraChannel channel = (CameraChannel)videoServer.GetChannels()[0].Analog[0];
      // The stream setup uses the first analog channel of the first group, passing its signal
      // number and camera.
      SendStreamSetup(true, (int)channel.Id.SignalNr, channel.Camera);

      // successfully connected
      return true;
    }
    catch (Exception ex)
    {
      qualeliaLogger.DebugFormat("Connecting to qualeliaCapture-CAM server {0}:{1} failed: {2}",
        this.videoServer.VideoServerAddress,
        this.videoServer.VideoServerPortNr,
        ex.Message);

      // didn't connect
      errorMessage = ResourceText.GetFormatted2("qualeliaCaptureCAMConnectError", this.videoServer.VideoServerAddress, ex.Message);
      if (videoConnectionSocket != null)
        videoConnectionSocket.Close();
      videoConnectionSocket = null;

      if (dispose)
        Disconnect();
    }
    return false;
  }

  public void Disconnect()
  {
    if(videoDataThread != null)
    {
      closeThread = true;
      queuedCameraRequestsArrived.Set(); // resume the camera acquisition thread so it can see we want to disconnect
      videoDataThread.Join(); // wait for it to stop
      videoDataThread = null;
    }

    if(videoConnectionSocket != null)
    {
      // Shutdown errors are ignored, and Close in finally still releases the socket either way.
      try
      {
        if(videoConnectionSocket.Connected)
          videoConnectionSocket.Shutdown(SocketShutdown.Both);
      }
      catch(Exception)
      {
      }
      finally
      {
        videoConnectionSocket.Close();
      }
      videoConnectionSocket = null;
    }

    // Pending requests are dropped without their callbacks being invoked.
    queuedRequests.Clear();
  }

  /// <summary>
  /// Queues a request for video frames
  /// </summary>
  /// <param name="request">sequence request object</param>
  public void EnqueueRequest(SequenceRequest request)
  {
    // When there is no connection, the request is answered at once by calling its callback with
    // null and 0, so the caller still gets a reply.
    if(videoConnectionSocket == null) // not connected
    {
      qualeliaLogger.DebugFormat("Protect sequence request has been ignored because video server {0} is not connected", this.videoServer.VideoServerAddress);
      request.CallbackDelegate(null, 0);
      return;
    }

    using(LockScope l1 = new LockScope(this.queueBlockLock))
    {
      // Enqueue and Set happen under the same lock, so the request is in the queue before the
      // worker is signalled.
      queuedRequests.Enqueue(request);
      queuedCameraRequestsArrived.Set();
    }
  }

  #region Private helper members
  /// <summary>
  /// closeThread is cleared so the new thread does not exit at once, the event is reset so a signal
  /// from an earlier session does not wake it, and leftover requests are dropped.
  /// </summary>
  private void ResetThread()
  {
    closeThread = false;
    queuedCameraRequestsArrived.Reset();
    queuedRequests.Clear();

    videoDataThread = new Thread(new ThreadStart(QueuedVideoConnectionThread));
    videoDataThread.Name = "CaptureCAM thread for " + this.videoServer.VideoServerAddress;
    videoDataThread.Start();
  }
  #endregion
}
