/*
 * Holds a private four-slot string array and a private method with an empty body.
 */
using Microsoft.Win32;
using System;

namespace RF_Setting_E22_
{
    class Version
    {
        private string[] versionnum = new string[] { "", "", "", "" };

        private void VersionNum(string[] version)
        {
        }
    }
}
