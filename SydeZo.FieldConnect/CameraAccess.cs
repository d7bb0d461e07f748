/*
 * Captures a single frame from a camera stream through Emgu CV and returns it as a Base64-encoded
 * JPEG string, or an empty string when capture fails. InitializeCamera sets IsActive by pinging
 * the inherited IPAddress, and skips the check when no camera URL is configured. SetImageString
 * stores one capture so later GetImageString calls reuse it; without a stored image, each
 * GetImageString call captures anew. GetImage2 is a second capture path that starts the device and
 * waits between steps before reading.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using Serilog;

namespace SydeZo.FieldConnect
{
    public class CameraAccess : EquipmentAccess
    {
        private VideoCapture _capture;
        private Mat _mat;
        private string _cameraUrl;
        private bool _useLocalCam;
        private int _localCamIndex;
        /// <summary>
        /// Cached Base64 JPEG filled by SetImageString; an empty result from a failed capture
        /// counts as no cache.
        /// </summary>
        private string _imageString;

        public CameraAccess(string cameraUrl, bool useLocalCam, int localCamIndex = 0)
        {
            this._cameraUrl = cameraUrl;
            this._useLocalCam = useLocalCam;
            this._localCamIndex = localCamIndex;
        }

        public bool InitializeCamera()
        {
            Log.Information("Camera: Initializing...");
            // An empty URL marks the camera inactive and returns at once, without a network check.
            if (this._cameraUrl == "")
            {
                this.IsActive = false;
                return this.IsActive;
            }
            try
            {
                Log.Information("Connecting to Camera "+this.IPAddress);
                // Reachability is judged by a ping to IPAddress, not by opening the camera URL; if
                // an exception escapes, IsActive keeps its previous value.
                this.IsActive = TryConnect();
                Log.Information("Camera:" + this._cameraUrl + " Initialized");
            }
            catch (Exception)
            {
                Log.Information("Camera: Failed to initialize."); 
            }
            return this.IsActive;
        }

        public void SetImageString()
        {
            this._imageString =this.GetImage();
        }

        public string GetImageString()
        {
            if(!string.IsNullOrEmpty(this._imageString))
            {
                return this._imageString;
            }
            else
            {
                // The fresh capture is returned but not stored, so each call without a cache opens
                // the stream again.
                return this.GetImage();
            }
        }

        public string GetImage2()
        {
            string imageString = "";
            Mat? mat = null;
            VideoCapture? capture=null;

            try
            {
                try
                {
                    using (capture = new VideoCapture(this._cameraUrl))
                    {
                        capture.Start();
                        Thread.Sleep(1000);
                        using (mat = new Mat())
                        {
                            // The frame retrieved here is replaced by QueryFrame below; with the
                            // three one-second sleeps, this path takes at least three seconds.
                            capture.Retrieve(mat, 0);
                            Thread.Sleep(1000);
                            mat = capture.QueryFrame();
                            Thread.Sleep(1000);
                            if (mat != null)
                            {
                                using (mat)
                                {
                                    try
                                    {
                                        // Converts the BGR frame to JPEG at quality 95 and then to
                                        // Base64; any encoding error is logged and leaves the
                                        // result empty.
                                        var dataObject = mat.ToImage<Bgr, Byte>().ToJpegData(95);
                                        if (dataObject != null)
                                        {
                                            imageString = Convert.ToBase64String(dataObject);
                                        }
                                        else
                                            Log.Information("Image is null");
                                    }
                                    catch(Exception ex) 
                                    {
                                        Log.Error(ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                Log.Error("Image matrix captured was null");
                            }
                        }
                        capture.Stop();
                    }
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                    Log.Error(ex.Message+"\n"+ex.StackTrace);
                }
            }
            finally
            {
                // Disposes whatever the using blocks held, so objects left behind by an exception
                // are released too.
                mat?.Dispose();
                capture?.Dispose();
            }
            return imageString;
        }
        public string GetImage()
        {
            string imageString = "";
          
                try
                {
                    Log.Debug("Accessing " + this._cameraUrl);
                    using (VideoCapture capture = new VideoCapture(this._cameraUrl))
                    {
                        // Reads one frame straight after opening; a null frame means nothing could
                        // be read, and the method returns an empty string.
                        Mat? frame = capture.QueryFrame();
                        Thread.Sleep(1000);
                        if (frame != null)
                        {
                            using (frame)
                            {
                                try
                                {
                                    var dataObject = frame.ToImage<Bgr, Byte>().ToJpegData(95);
                                    if (dataObject != null)
                                    {
                                        imageString = Convert.ToBase64String(dataObject);
                                    }
                                    else
                                        Log.Error("Image is null");
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            Log.Error("Image matrix captured was null");
                        }
                    }
                }
                catch (Exception ex)
                {
                // Walks the InnerException chain so the log line holds every nested message, e.g.
                // "outer - inner".
                List<string> errorMessages = new();
                do
                {
                    errorMessages.Add(ex.Message);
                    ex = ex.InnerException;
                }while (ex != null);
                string combinedErrorMessage = String.Join(" - ", errorMessages);
                    Log.Error(combinedErrorMessage);
                }
            return imageString;
        }
    }
}
