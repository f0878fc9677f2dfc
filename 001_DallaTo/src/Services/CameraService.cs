/*
 * Captures one photo with the device camera through the Plugin.Media API and returns the resulting
 * MediaFile, or null. TakePhoto first initializes the plugin. It then gets camera and
 * storage-write permission status through DataStore and checks that a camera is available before
 * capturing. A refusal, a missing camera or an exception each shows an alert on the current main
 * page and yields null, so callers only need to test the result for null.
 */
using Plugin.Media;
using System;
using System.Dynamic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Permissions = Xamarin.Essentials.Permissions;

namespace DallaTo.Services
{
    public class CameraService
    {
        public async Task<Plugin.Media.Abstractions.MediaFile> TakePhoto()
        {
            try
            {
                // Initialize has to finish before IsCameraAvailable and IsTakePhotoSupported are
                // read below.
                await Plugin.Media.CrossMedia.Current.Initialize();
                PermissionStatus cameraStatus = await DataStore.CheckAndRequestPermissionAsync(new Permissions.Camera());
                PermissionStatus write_status = await DataStore.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());

                // Both permissions are required, and a denial of either one stops here before the
                // camera is used.
                if (cameraStatus != PermissionStatus.Granted || write_status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable to take photos.", "OK");
                    return null;
                }

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return null;
                }

                // The file name is the current DateTime tick count plus .jpg, so each capture gets
                // a time-based name under the Pictures directory.
                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    Directory = "Pictures",
                    Name = DateTime.Now.Ticks.ToString() + ".jpg"
                });

                if (file == null)
                    return null;

                return file;
            }
            catch (Exception e)
            {
                // A failure from the permission, availability or capture calls is shown with its
                // message and then falls through to return null.
                await Application.Current.MainPage.DisplayAlert("Unable to take photos.", e.Message, "OK");
            }
            return null;
        }
    }
}
