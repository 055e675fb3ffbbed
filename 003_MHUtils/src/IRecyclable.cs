namespace MHUtils
{
    /// <summary>
    /// An object pooled by the Recycler: Recycle runs before it is deactivated and stored, and
    /// resets it for its next use.
    /// </summary>
    public interface IRecyclable
    {
        void Recycle();
    }
}
