// Stand-in for the macOS frameworks that the diagnostics kit's definitions (src/MacPSDrBindingLib) import but take nothing from.
namespace JavaScriptCore
{
}

namespace ModelIO
{
}

namespace ScriptingBridge
{
}

namespace UserNotifications
{
}
