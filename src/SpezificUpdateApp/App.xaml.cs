using System.Windows;

namespace SpezificUpdateApp
{
    public class App : Application
    {
    }

}
