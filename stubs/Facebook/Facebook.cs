// Stand-in for the Facebook SDK (Facebook.Unity): only imported by the game, which logs in through its own FacebookManager.
namespace Facebook.Unity { internal static class FacebookNamespace { } }
