// Stand-in for Unity namespaces that src imports but uses nothing from.
namespace UnityEngine.SocialPlatforms { internal static class SocialPlatformsNamespace { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class ImplNamespace { } }
namespace UnityEngine.Analytics { internal static class AnalyticsNamespace { } }
