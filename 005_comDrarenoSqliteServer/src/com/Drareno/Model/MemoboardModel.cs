/*
 * Holds one memoboard's data as settable properties; the constructor fills all seven in the order
 * they are declared.
 */
using System;
using com.Drareno.Utility;

namespace com.Drareno.Model
{
    public class MemoboardModel
    {
        public Guid ID { get; set; }
        public Guid PID { get; set; }
        public string Caption { get; set; }
        public MemoPosition MemoPostion { get; set; }
        public bool IsLock { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// ID and PID are the only Guid arguments, so swapping them would still compile.
        /// </summary>
        public MemoboardModel(Guid id, Guid pid, string caption, MemoPosition memoPostion, bool isLock, DateTime createTime, DateTime modifyTime)
        {
            ID = id;
            PID = pid;
            Caption = caption;
            MemoPostion = memoPostion;
            IsLock = isLock;
            CreateTime = createTime;
            ModifyTime = modifyTime;
        }
    }
}
