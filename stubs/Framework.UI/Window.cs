// Stand-in for the outside Framework.UI control library, which no registry serves: only the
// window base class that DomainDataEditor's MainWindow derives from, as a plain WPF window.
namespace Framework.UI.Controls
{
    public class Window : System.Windows.Window
    {
    }
}
