// Stand-in for EZ GUI's EZTransition, no animation: names the panel transition that ended
// (see UIPanelBase).
public class EZTransition
{
    public string name;

    public EZTransition(string name)
    {
        this.name = name;
    }
}
