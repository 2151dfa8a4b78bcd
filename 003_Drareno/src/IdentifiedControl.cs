/*
 * A user control that carries a memo identifier, set and read through plain accessor methods.
 */
using System;
using System.Windows.Controls;

public sealed class IdentifiedControl : UserControl
{
    private Guid memoId;

    public Guid GetMemoId()
    {
        return memoId;
    }

    public void SetMemoId(Guid value)
    {
        memoId = value;
    }
}
