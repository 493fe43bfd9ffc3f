/*
 * Disables missing-comment warnings and declares the partial application class, whose constructor
 * does nothing.
 */
#pragma warning disable CS1591
using Properties;

namespace VELTATIA
{
    /// <summary>
    /// 程序继承类
    /// </summary>
    public partial class App 
    {
        public App()
        {
            
        }
    }
}
