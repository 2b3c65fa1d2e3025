namespace ComponentParts
{
    /// <summary>
    /// Base of a part that the host runs by name through MEF (the label printer, for one); the
    /// default Action does nothing until a derived part overrides it.
    /// </summary>
    public class IActionCompose
    {
        public virtual void Action()
        {

        }
    }
}
