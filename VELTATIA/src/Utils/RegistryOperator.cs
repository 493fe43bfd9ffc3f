/*
 * Reads one value from a key under HKEY_CURRENT_USER. A missing key, a missing value or any
 * exception while opening or reading gives null, so callers cannot tell these cases apart and must
 * check the type of the returned object.
 */
using System;
using Microsoft.Win32;

namespace VELTATIA.Utils
{
    public class RegistryOperator
    {
        /// <summary>
        /// 读取用户注册表信息
        /// </summary>
        /// <param name="keyPath">注册表Key "Software\\vipvraycloud" </param>
        /// <param name="valueName">注册表value </param>
        /// <returns></returns>
        public static object ReadeRgistryValue(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        return key.GetValue(valueName);
                    }

                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
