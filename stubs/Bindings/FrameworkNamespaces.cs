// Stand-in for the macOS frameworks that 016's definitions import but take nothing from.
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
