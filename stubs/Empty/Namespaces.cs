// Stand-in for SimpleJSON, Boomlagoon.JSON, Ds and GooglePlayGames.OurUtils: the game only imports these namespaces; a namespace in a referenced assembly needs a type to exist.
namespace SimpleJSON { internal static class Placeholder { } }
namespace Boomlagoon.JSON { internal static class Placeholder { } }
namespace Ds { internal static class Placeholder { } }
namespace GooglePlayGames.OurUtils { internal static class Placeholder { } }
