/*
 * A mutable pair of message text and numeric code that ManagementClient fills in.
 */
namespace Firmware.Management
{
    public class OperationResult
    {
        #region Variables

        public string Message;

        public int Code;

        #endregion
    }
}
