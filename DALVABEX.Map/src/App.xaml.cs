using System.Windows;

namespace DALVABEX.Map
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
