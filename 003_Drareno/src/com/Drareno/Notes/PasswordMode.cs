/*
 * Declares the password-entry outcomes; by default Unlock is 0 and LockAgain is 1.
 */
namespace com.Drareno.Notes
{
    /// <summary>
    /// 输入密码后的操作：解锁或重新锁定
    /// </summary>
    public enum PasswordMode
    {
        Unlock,
        LockAgain
    }
}
