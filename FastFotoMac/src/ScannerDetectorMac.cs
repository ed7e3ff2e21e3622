/*
 * Reports whether any supported scanner is plugged in by asking IOKit for a USB device that
 * matches each configured vendor and product id pair. GetIsDeviceConnected walks
 * ConfigManager.supportedDevicesInfo and combines the per-pair results from IsDeviceConnected.
 * IsDeviceConnected builds an IOUSBDevice matching dictionary, adds both ids as CFNumbers, and
 * takes the first device from the resulting iterator as proof of a connection. Any exception is
 * logged and the check returns whatever it had found up to that point.
 */
using System;
using System.Runtime.InteropServices;
using CoreFoundation;
using FastFotoCore;
using FastFotoCore.Config;

namespace FastFotoMac
{
    public class ScannerDetectorMac : ScannerDetector
    {
        #region Constants

        /// <summary>
        /// IOKit class name passed to IOServiceMatching; the two strings below are the dictionary
        /// keys that narrow the match to one vendor and product.
        /// </summary>
        const string _kIOUSBDeviceClassName = "IOUSBDevice";
        const string _kUSBVendorID = "idVendor";
        const string _kUSBProductID = "idProduct";

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceGetMatchingServices")]
        internal static extern int IOServiceGetMatchingServices(int masterPort, IntPtr matchingDictionary, out IntPtr iterator);
        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint="IOIteratorNext")]
        internal static extern IntPtr IOIteratorNext (IntPtr iterator);
        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", CharSet = CharSet.Ansi, EntryPoint="IOServiceMatching")]
        internal static extern IntPtr IOServiceMatching (string name);
        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint="IOObjectRelease")]
        internal static extern int IOObjectRelease (IntPtr obj);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CharSet = CharSet.Ansi, EntryPoint="CFDictionaryAddValue")]
        internal static extern void CFDictionaryAddValue(IntPtr theDict, IntPtr key, IntPtr value);

        /// <summary>
        /// Builds a CFNumber from the int passed by reference, because the native function reads
        /// the value through a pointer.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CharSet = CharSet.Ansi, EntryPoint="CFNumberCreate")]
        internal static extern IntPtr CFNumberCreate(IntPtr allocator, int key, ref int value);

        #endregion

        #region Constructors

        /// <summary>
        /// The detection interval defaults to the configured delay and is handed straight to the
        /// base detector, which decides when this check runs.
        /// </summary>
        public ScannerDetectorMac(double detectingInterval = ConfigConstant.delayDeviceDetectionInterval)
            : base(detectingInterval)
        {

        }

        #endregion

        #region Private functions
        
        /// <summary>
        /// An empty supported-device list yields false.
        /// </summary>
        protected override bool GetIsDeviceConnected()
        {

            // Пробуем найти сканер в списке подключенных usb-устройств
            var isFound = false;
            foreach (var scanner in ConfigManager.supportedDevicesInfo)
            {
                // The non-short-circuit |= queries every configured pair even after a match, so
                // each one costs an IOKit lookup.
                isFound |= IsDeviceConnected(scanner.vendorId, scanner.productId);
            }
            return isFound;
        }

        // общая функция для обнаружения устройст
        bool IsDeviceConnected(int idVendor, int idProduct)
        {
            // флаг, что сканер обнаружен
            var found = false;
            
            try
            {
                // получаем ссылки на core фреймворк
                CFAllocator alocator = CFAllocator.Default;
                IntPtr matchingDictionary;
                // получаем ссылку на класс с описанием параметров usb-устройства
                matchingDictionary = IOServiceMatching(_kIOUSBDeviceClassName);
                // складываем вендор и продукт
                IntPtr vendorKey = new CFString(_kUSBVendorID).Handle;
                // idVendor is the method's own parameter copy, so passing it by ref leaves the
                // caller's value untouched.
                IntPtr vendorID = CFNumberCreate(alocator.Handle, 3, ref idVendor);
                CFDictionaryAddValue(matchingDictionary, vendorKey, vendorID);
                // The dictionary keeps its own reference to each number, so ours is released.
                OperatingSystemUtils.CFRelease(vendorID);
                IntPtr prductKey = new CFString(_kUSBProductID).Handle;
                IntPtr productID = CFNumberCreate(alocator.Handle, 3, ref idProduct);
                CFDictionaryAddValue(matchingDictionary, prductKey, productID);
                OperatingSystemUtils.CFRelease(productID);
                // получаем ссылку на устройство
                IntPtr deviceIterator = IntPtr.Zero;
                // Master port 0 is used, and the result is read only through the out iterator.
                IOServiceGetMatchingServices(0, matchingDictionary, out deviceIterator);
                //итерируем по найдунному коннекшену для получения нового usb-устрвойства
                IntPtr device = IOIteratorNext (deviceIterator);
                // A single device from the iterator is enough; later matches are not looked at.
                found = device != IntPtr.Zero;
                // The device and the iterator are ours to release; the matching dictionary was
                // consumed by IOServiceGetMatchingServices.
                IOObjectRelease(device);
                IOObjectRelease(deviceIterator);
            }
            catch (Exception ex)
            {
                // If the exception comes after found was set, the true result is still returned.
                Log.Debug("scanner_detection", "Error has occured during device connection check: {0}", ex.Message);
                return found;
            }
            
            return found;
        }

        #endregion
    }
}
