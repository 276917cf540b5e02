// Stand-in for the CAD host's layout tab control, namespace LayoutTabCtrl: the entries of its
// context menu; NULL is a menu dismissed without a choice.
namespace LayoutTabCtrl
{
    public enum Menu
    {
        NULL,
        NEWLAYOUT,
        FROMTEMPLATE,
        DELETE,
        RENAME,
        MOVECOPY,
        PAGESETUP,
        PLOT,
        UPDATETHUMBNAIL,
    }
}
