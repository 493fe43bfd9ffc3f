/*
 * Holds a state code, a target path and a message as settable properties.
 */
using System;

namespace fendeLin.maxScripts
{
    public class maxSaver
    {
        public int state { get; set; }
        public String targetPath { get; set; }
        public string msg { get; set; }

    }
}
