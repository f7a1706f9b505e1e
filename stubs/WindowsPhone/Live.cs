// Live SDK stand-in: see the README.
namespace Microsoft.Live
{
    public class LiveConnectSession
    {
    }
}

namespace Microsoft.Live.Controls
{
    public class SignInButton : System.Windows.Controls.Control
    {
        internal void Press()
        {
        }
    }
}
