/*
 * Holds the state message and completion percentage for one deployment.
 */
using System;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
    public class GeneralStatus
    {
        public String StateText;
        public int PercentComplete;
    }
}
