/*
 * A dialog that DialogChain can close.
 */
public interface IDialog
{
    void Close();
}
