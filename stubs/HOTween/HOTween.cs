// Stand-in for the HOTween tweening library. MainMenuController, MultiSummaryController and
// StageSelectController import its namespaces but call none of its members, so each namespace
// holds one empty type and nothing tweens.
namespace Holoville.HOTween
{
    public class HOTween
    {
    }
}

namespace Holoville.HOTween.Core
{
    public class ABSTweenComponent
    {
    }
}
