using System;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Services
{
    /// <summary>The device's safe-area margins; the head project provides it.</summary>
    public interface IDeviceInfoService
    {
        Thickness GetDeviceMargins();

        event EventHandler DeviceMarginsChanged;
    }
}
