/*
 * Declares a delegate type that takes a single string argument.
 */
using System;

namespace FenleTia
{
    public delegate void NotifyServer(String DRMVariable);
}
