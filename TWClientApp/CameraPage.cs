/*
 * Lets a user connect through a storage service, pick a camera from the list returned for this
 * page's client id, and then watch that camera's frames and stored photos. Connect sends a
 * camera-list command, polls for the reply and builds one button per camera. Choosing a camera
 * adds a frame image, Start/Stop, Photo and End Alarm buttons and a photo list, then loops
 * fetching frames and new photos until End Alarm puts the Connect screen back. Camera buttons must
 * stay the first children of the main layout, because a button's child index is also its index
 * into the camera list.
 */
using Xamarin.Forms;
using WatcherCommons.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Globalization;

namespace TWClientApp
{
    public class CameraPage : ContentPage
    {
        /// <summary>
        /// GUID in "N" format (32 hex digits, no hyphens), sent with every command and request,
        /// used to fetch replies and built into frame file names, so frame files are per page
        /// instance.
        /// </summary>
        string _clientId = Guid.NewGuid().ToString("N");
        List<CameraInfo> _camList = null;
        /// <summary>
        /// -1 means no camera is chosen; Btn_Camera sets it before the frame loop or the
        /// Start/Stop, Photo and photo-list code index _camList with it.
        /// </summary>
        int _selectedCamera = -1;
        IStorageManager _storage = null;

        StackLayout _sLayout = null;
        /// <summary>
        /// Child 0 is the "PHOTOS:" header and child i+1 is the row for _photos[i]; Btn_PhotoDelete
        /// relies on this offset of one.
        /// </summary>
        StackLayout _slPhotos = null;
        List<string> _photos = new List<string>();

        Image _frame = null;
        Button _startStop = null;

        public CameraPage()
        {

            Button button = new Button
            {
                Text = "Connect",

                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            button.Clicked += Btn_Connect;

            Content = button;

            Device.OnPlatform(() =>
                Padding = new Thickness(0, 20, 0, 0),
                null,
                null,
                null
            );
        }

        /// <summary>
        /// Spins on the clock for 1.5 seconds; TimerCallback runs it through Task.Run so the spin
        /// happens off the UI thread.
        /// </summary>
        void Sleep()
        {
            DateTime end = DateTime.Now.AddMilliseconds(1500);
            while (DateTime.Now.CompareTo(end) < 0) { }
        }

        /// <summary>
        /// One pass of the viewing loop: when the selected camera is active and a new frame file is
        /// found, it is shown and the pause is skipped; otherwise the pass pauses about 1.5
        /// seconds. Each pass then looks for new photos, and any exception is swallowed so the loop
        /// in Btn_Camera keeps going.
        /// </summary>
        async Task TimerCallback()
        {
            try
            {
                bool wait = true;
                // _frame is null until the first camera is selected and again after End Alarm.
                if (_frame != null && _camList[_selectedCamera].Active)
                {
                    Stream data = await GetFrame();
                    if(data != null)
                    {
                        _frame.Source = ImageSource.FromStream(() => data);
                        wait = false;
                    }
                }

                if (wait)
                    await Task.Run(() => Sleep());

                await ListPhotos();
            }
            catch { }
        }


        /// <summary>
        /// Frame file name is camera ID + "_FRAME_" + client id + ".jpg", e.g. camera "cam1" gives
        /// "cam1_FRAME_&lt;clientId&gt;.jpg". The file is deleted after download, so the next pass
        /// only finds a newer frame; null means no file yet and TimerCallback then pauses.
        /// </summary>
        async Task<Stream> GetFrame()
        {
            MemoryStream data = new MemoryStream();
            string filename = _camList[_selectedCamera].ID + "_FRAME_"
                        + _clientId + ".jpg";

            if (await _storage.ExistsFile(filename))
            {
                await _storage.DownloadFile(filename, data);
                await _storage.DeleteFile(filename);
                // DownloadFile leaves the position at the end of what it wrote; rewinding lets the
                // image read from the start.
                data.Position = 0;
                return data;
            }
            return null;
        }

        /// <summary>
        /// Same download as GetFrame, but the file is kept so ListPhotos can skip it by name and
        /// Btn_PhotoSave can fetch it again.
        /// </summary>
        async Task<Stream> GetPhoto(string filename)
        {
            MemoryStream data = new MemoryStream();

            if (await _storage.ExistsFile(filename))
            {
                await _storage.DownloadFile(filename, data);
                data.Position = 0;
                return data;
            }
            return null;
        }

        /// <summary>
        /// Asks storage again and again, with no pause and no limit, until a reply for this client
        /// id is non-null; every handler that sends a command or request waits here.
        /// </summary>
        async Task<List<CameraInfo>> GetResponse()
        {
            List<CameraInfo> response = null;
            while(response == null)
            {
                response = await _storage.GetResponse(_clientId);
            }
            return response;
        }

        /// <summary>
        /// When actual is true the chosen camera is colored by its state (green with black text if
        /// active, red with white text if not); otherwise the button goes back to gray. ci is read
        /// only when actual is true, so callers pass null for the other buttons.
        /// </summary>
        void ConfigButton(Button btn, CameraInfo ci, bool actual)
        {
            if (actual)
            {
                btn.BackgroundColor = ci.Active ? Color.Green : Color.Red;
                btn.TextColor = ci.Active ? Color.Black : Color.White;
                btn.BorderColor = Color.White;
                btn.BorderWidth = 2;
            }
            else
            {
                btn.BackgroundColor = Color.Gray;
                btn.TextColor = Color.Black;
                btn.BorderColor = Color.Black;
                btn.BorderWidth = 1;
            }
        }


        /// <summary>
        /// Clears the known names and the rows together, keeping the child i+1 / _photos[i]
        /// pairing, so the next ListPhotos pass lists the new camera's photos from scratch.
        /// </summary>
        void InitializePhotos()
        {
            _photos.Clear();
            _slPhotos.Children.Clear();
            _slPhotos.Children.Add(
                new Label
                {
                    Text = "PHOTOS:",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Yellow,
                    TextColor = Color.Black,
                    FontSize = 24
                }
            );
        }
        /// <summary>
        /// Show stored photos not yet listed, in name order
        /// </summary>
        /// <returns></returns>
        async Task ListPhotos()
        {
            try
            {
                //get all photos
                List<string> p = await
                        _storage.ListFiles(_camList[_selectedCamera].ID + "_PHOTO_");
                // All names share the camera prefix and the timestamp follows it, so name order is
                // oldest first.
                p.Sort();

                // Names already in _photos are skipped, so repeated passes only add photos that
                // appeared since the last one.
                foreach (string p1 in p)
                {
                    //do not include if already there
                    if (_photos.Contains(p1))
                        continue;
                    //get it
                    Stream data = await GetPhoto(p1);
                    // A photo of a camera that is no longer selected is not added.
                    if (data != null && p1.StartsWith(_camList[_selectedCamera].ID + "_PHOTO_"))
                    {
                        // Each row holds the image on the left and, on the right, the time label
                        // above the Save and Delete buttons.
                        StackLayout slFile = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };
                        //add image
                        ImageSource img = ImageSource.FromStream(() => data);
                        Image imgc = new Image
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Source = img,
                            HeightRequest = 100
                        };
                        slFile.Children.Add(imgc);
                        //Add stack panel for info
                        StackLayout slInfo = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        slFile.Children.Add(slInfo);
                        //time
                        Label ltime = new Label
                        {
                            Text = DateTime.ParseExact(
                            p1.Substring(p1.IndexOf("_PHOTO_") + 7, 14), "yyyyMMddHHmmss",
                            new DateTimeFormatInfo()).ToString(
                            "dd/MM/yyyy HH:mm"),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            FontSize = 20,
                            TextColor = Color.Black,
                            BackgroundColor = Color.Silver
                        };
                        // The time text is the 14 characters right after "_PHOTO_" (IndexOf + 7
                        // skips the seven-character marker), parsed as yyyyMMddHHmmss and shown as
                        // dd/MM/yyyy HH:mm. A name whose characters there are not such a timestamp
                        // throws, and the catch ends the current pass.
                        slInfo.Children.Add(ltime);
                        //Save button
                        StackLayout slButtons = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.White,
                            Padding = new Thickness(10, 10, 10, 10) //To space the options to the buttons
                        };
                        slInfo.Children.Add(slButtons);

                        // The handlers read the file name back from AutomationId to know which
                        // photo to act on.
                        Button bsave = new Button
                        {
                            Text = "Save",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            AutomationId = p1, //To store file in a button
                            BackgroundColor = Color.Gray,
                            TextColor = Color.Black,
                            BorderColor = Color.Black,
                            BorderWidth = 1
                        };
                        bsave.Clicked += Btn_PhotoSave;
                        slButtons.Children.Add(bsave);

                        Button bdelete = new Button
                        {
                            Text = "Delete",
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            AutomationId = p1, //To store file in a button
                            BackgroundColor = Color.Gray,
                            TextColor = Color.Black,
                            BorderColor = Color.Black,
                            BorderWidth = 1
                        };
                        bdelete.Clicked += Btn_PhotoDelete;
                        slButtons.Children.Add(bdelete);


                        // Row and name are added together, so the row for _photos[i] stays at
                        // child i+1.
                        _slPhotos.Children.Add(slFile);
                        _photos.Add(p1);
                    }
                }
            }
            catch { }
        }
        //Button pressed
        async void Btn_Connect(object sender, EventArgs e)
        {
            // A new storage object is created on each connect; End Alarm sets it back to null.
            _storage = new DropBoxStorage();

            ControlCommand cc = new ControlCommand();
            cc.ClientID = _clientId;
            cc.Command = ControlCommand.cmdGetCameraList;
            //send
            await _storage.SendCommand(cc);

            //Wait for response
            _camList = await GetResponse();

            // The camera buttons go in first, in _camList order. Btn_Camera later adds the frame,
            // the control row and the photo list after them.
            _sLayout = new StackLayout();

            foreach(CameraInfo ci in _camList)
            {
                Button bc = new Button
                {
                    Text = ci.ID,
                    BackgroundColor = Color.Gray,
                    TextColor = Color.Black,
                    BorderColor = Color.Black,
                    BorderWidth = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                bc.Clicked += Btn_Camera;
                _sLayout.Children.Add(bc);
            }

            Content = new ScrollView() { Content = _sLayout };
        }
        async void Btn_Camera(object sender, EventArgs e)
        {
            //configure buttons
            int i;
            // Walks the leading camera buttons and stops at the first child that is not a Button
            // (the frame image). The clicked button's index becomes _selectedCamera. The control
            // buttons sit in a nested layout, so they are never reached here.
            for(i = 0; i < _sLayout.Children.Count; i++)
            {
                if(_sLayout.Children[i] is Button) //only until button list
                {
                    if (_sLayout.Children[i] == sender)
                    {
                        ConfigButton((Button)_sLayout.Children[i], _camList[i], true);
                        _selectedCamera = i;
                    }
                    else
                        ConfigButton((Button)_sLayout.Children[i], null, false);
                }
                else
                {
                    break;
                }
            }

            //create extra components
            if (_frame == null)
            {
                // Only the first selection builds the frame, controls and photo list. Later
                // selections take the else branch, which only resets the photos and the Start/Stop
                // text.
                _frame = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center };
                _sLayout.Children.Add(_frame);
                
                
                StackLayout sl = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Black,
                    Padding = new Thickness(0, 4) //To space the options to the buttons
                };
                
                Button bstart = new Button
                {
                    Text = _camList[_selectedCamera].Active ? "Stop" : "Start",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.Gray,
                    TextColor = Color.Black,
                    BorderColor = Color.Black
                };
                bstart.Clicked += Btn_StartStop;
                sl.Children.Add(bstart);
                _startStop = bstart;

                Button bphoto = new Button
                {
                    Text = "Photo",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Gray,
                    TextColor = Color.Black,
                    BorderColor = Color.Black
                };
                bphoto.Clicked += Btn_Photo;
                sl.Children.Add(bphoto);

                Button bemergency = new Button
                {
                    Text = "End Alarm",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    BackgroundColor = Color.Gray,
                    TextColor = Color.Black,
                    BorderColor = Color.Black
                };
                bemergency.Clicked += Btn_EndAlarm;
                sl.Children.Add(bemergency);
                
                _sLayout.Children.Add(sl);
                

                _slPhotos = new StackLayout();
                _sLayout.Children.Add(_slPhotos);

                InitializePhotos();

                // Frame and photo passes repeat while a camera is shown; End Alarm clears _frame.
                Image shown = _frame;
                // Each awaited pass yields to the UI thread, so the page's buttons stay usable
                // while the loop runs.
                while (_frame == shown)
                    await TimerCallback();
            }
            else
            {
                InitializePhotos();//another camera
                _startStop.Text = _camList[_selectedCamera].Active ? "Stop" : "Start";
            }
        }

        /// <summary>
        /// Sends a request with the opposite of the cached Active state. The button text and the
        /// cached camera info come from the first element of the reply, not from the value that was
        /// asked for. The camera buttons are then recolored with the same leading-button walk as
        /// Btn_Camera.
        /// </summary>
        async void Btn_StartStop(object sender, EventArgs e)
        {
            List<CameraInfo> req = new List<CameraInfo>();
            CameraInfo ci = new CameraInfo();
            ci.Active = !_camList[_selectedCamera].Active;
            ci.ID = _camList[_selectedCamera].ID;
            ci.ClientID = _clientId;
            ci.Photo = false;
            req.Add(ci);
            await _storage.SendRequest(req);

            List<CameraInfo> resp = await GetResponse();
            (sender as Button).Text = resp[0].Active ? "Stop" : "Start";
            _camList[_selectedCamera] = resp[0];

            for (int i = 0; i < _sLayout.Children.Count; i++)
            {
                if (_sLayout.Children[i] is Button) //only until button list
                {
                    if (i == _selectedCamera)
                        ConfigButton((Button)_sLayout.Children[i], _camList[i], true);
                    else
                        ConfigButton((Button)_sLayout.Children[i], null, false);
                }
                else
                    break;
            }
        }
        /// <summary>
        /// Asks for a photo while keeping the current Active state. The reply is awaited but not
        /// used; the new photo shows up when a later ListPhotos pass finds its file.
        /// </summary>
        async void Btn_Photo(object sender, EventArgs e)
        {
            List<CameraInfo> req = new List<CameraInfo>();
            CameraInfo ci = new CameraInfo();
            ci.Active = _camList[_selectedCamera].Active;
            ci.ID = _camList[_selectedCamera].ID;
            ci.ClientID = _clientId;
            ci.Photo = true;
            req.Add(ci);
            await _storage.SendRequest(req);

            await GetResponse();
        }
        /// <summary>
        /// Sends the stop-alarm command and waits for the reply, then shows the Connect button
        /// again and clears the connection state. Setting _frame to null makes the loop in
        /// Btn_Camera stop after its current pass, and the next camera selection builds the
        /// controls again.
        /// </summary>
        async void Btn_EndAlarm(object sender, EventArgs e)
        {

            ControlCommand cc = new ControlCommand();
            cc.ClientID = _clientId;
            cc.Command = ControlCommand.cmdStopAlarm;

            await _storage.SendCommand(cc);

            await GetResponse();

            Button btnc = new Button
            {
                Text = "Connect",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            btnc.Clicked += Btn_Connect;

            Content = btnc;

            _camList = null;
            _selectedCamera = -1;
            _storage = null;
            _sLayout = null;
            _frame = null;
        }

        /// <summary>
        /// Only names still in _photos are saved. The photo is downloaded again because the page
        /// keeps only the display stream. The cast to MemoryStream holds because GetPhoto creates
        /// one.
        /// </summary>
        async void Btn_PhotoSave(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                string file = ((Button)sender).AutomationId;
                int i = _photos.IndexOf(file);
                if (i >= 0) //safe
                {
                    //get image again (if we dont store in memory)
                    Stream data = await GetPhoto(file);
                    // A photo removed from storage meanwhile is not saved.
                    if (data == null)
                        return;
                    byte[] buff = ((MemoryStream)data).ToArray();
                    //Save image in camera gallery/folder/videos
                    await DependencyService.Get<IImageManager>().SaveImage(file, buff);

                    await DisplayAlert("Image Saved", "The image has been saved", "OK");
                }
            }
        }

        /// <summary>
        /// Delete a photo that is no longer needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Btn_PhotoDelete(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                string file = ((Button)sender).AutomationId;
                // The file is deleted from storage before the row is removed. The row index is the
                // name's index plus one, which skips the "PHOTOS:" header.
                await _storage.DeleteFile(file);
                int i = _photos.IndexOf(file);
                if (i >= 0) //safe
                {
                    //remove display
                    _slPhotos.Children.RemoveAt(i + 1);
                    //remove name
                    _photos.Remove(file);
                }
            }
        }
    }
}
