// Stand-in for the StartHUD library's namespace: the game's files import it but call nothing from it.
namespace StartHUD
{
    public static class StartHUDInfo { }
}
