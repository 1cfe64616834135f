/*
 * Holds a global error flag and a typed error message record.
 */
using System;

namespace Cyterix{
	using UnityEngine;

    public class ErrorConfig{
        public static bool IsError = false;
    }
    public class ErrorMessage{
        public CyterixDebug.Type ErrorType;
        public string ErrorMsg = "";
    }
}
