/*
 * String constants naming equipment property keys for camera position, its front and back
 * variants, and camera URL; each value equals its constant's name.
 */
namespace SydeZo.ApiClient.Model
{
    public static class EquipmentPropertyParams
    {
        public const string CAMERA_POSITION = "CAMERA_POSITION";
        public const string CAMERA_POSITION_FRONT = "CAMERA_POSITION_FRONT";
        public const string CAMERA_POSITION_BACK = "CAMERA_POSITION_BACK";

        public const string CAMERA_URL = "CAMERA_URL";
    }
}
