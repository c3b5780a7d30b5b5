namespace FenleTia
{
    /// <summary>
    /// Callback signature that receives a SyteriaHardwareInfo.GetInfo value.
    /// </summary>
    public delegate void Notify(SyteriaHardwareInfo.GetInfo s);
}
