/*
 * A popup menu with four choices that set the transparency of the current note. Each handler
 * writes an Index, a Value string and a Name into the NoteInfo of the instance held in
 * SharedHolder, calls SetTansparency on it and then marks it as changed. Note is tried first and
 * NoteControl only when no Note is held. The four choices use Index 1 to 4 and Value "0.1", "0.3",
 * "0.5" and "0.7".
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using com.Drareno.Resource;
using com.Drareno.Notes.MenuBase;
using System.Windows;
namespace com.Drareno.Notes.NoteMenus
{
	public sealed partial class Tansparency : PopupEx
    {
        /// <summary>
        /// InitializeComponent has to run before SetI18N, because the menu item fields that SetI18N
        /// reads are assigned when the XAML is loaded.
        /// </summary>
        public Tansparency()
        {
            InitializeComponent();
            SetI18N();
        }
        /// <summary>
        /// Gives each of the four menu items its translated title.
        /// </summary>
        void SetI18N()
        {
            SetI18N(MenuNone);
            SetI18N(MenuLow);
            SetI18N(MenuMedium);
            SetI18N(MenuHigh);
        }
        /// <summary>
        /// The title comes from libLan.I18N, given the control itself and the "Tansparency" key.
        /// </summary>
        private void SetI18N(ekMenuItem control)
        {
			control.Title=libLan.I18N(control,"Tansparency",string.Empty);
        }
        /// <summary>
        /// Sets Index 1 and Value "0.1"; Name is always "Tansparency_" followed by the same Value
        /// string. If neither holder has an instance, the click does nothing.
        /// </summary>
        private void menuNone_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if(SharedHolder<Note>.Instance!=null){
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Value="0.1";
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Index=1;
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.1";
                // The NoteInfo fields are all set before SetTansparency is called, and the changed
                // flag is set only after it.
                SharedHolder<Note>.Instance.SetTansparency();
                // Note exposes its changed flag as IsModified, while NoteControl uses isDirty.
                SharedHolder<Note>.Instance.IsModified=true;
                // The return means a held Note takes priority, so a NoteControl instance is left
                // untouched even when both holders are set.
                return;
            }
            if(SharedHolder<NoteControl>.Instance!=null){
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Value="0.1";
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Index=1;
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.1";
                SharedHolder<NoteControl>.Instance.SetTansparency();
                // Marking the control dirty is the NoteControl counterpart of IsModified above.
                SharedHolder<NoteControl>.Instance.isDirty=true;
            }
            
        }

        /// <summary>
        /// Same steps with Index 2 and Value "0.3". The Index is assigned before the Value here,
        /// but every field is still set before SetTansparency runs.
        /// </summary>
        private void menuLow_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if(SharedHolder<Note>.Instance!=null){
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Index=2;
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Value="0.3";
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.3";
                SharedHolder<Note>.Instance.SetTansparency();
                SharedHolder<Note>.Instance.IsModified=true;
                return;
            }
            if(SharedHolder<NoteControl>.Instance!=null){
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Index=2;
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Value="0.3";
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.3";
                SharedHolder<NoteControl>.Instance.SetTansparency();
                SharedHolder<NoteControl>.Instance.isDirty=true;
            }
        }

        /// <summary>
        /// For example, with a Note held, this sets Index 3, Value "0.5" and Name
        /// "Tansparency_0.5", calls SetTansparency, sets IsModified and returns.
        /// </summary>
        private void menuMedium_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if(SharedHolder<Note>.Instance!=null){
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Index=3;
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Value="0.5";
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.5";
                SharedHolder<Note>.Instance.SetTansparency();
                SharedHolder<Note>.Instance.IsModified=true;
                return;
            }
            if(SharedHolder<NoteControl>.Instance!=null){
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Index=3;
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Value="0.5";
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.5";
                SharedHolder<NoteControl>.Instance.SetTansparency();
                SharedHolder<NoteControl>.Instance.isDirty=true;
            }
        }

        /// <summary>
        /// The highest step is Index 4 with Value "0.7", and the Note-first order is the same as in
        /// the other handlers.
        /// </summary>
        private void menuHigh_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if(SharedHolder<Note>.Instance!=null){
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Index=4;
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Value="0.7";
                SharedHolder<Note>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.7";
                SharedHolder<Note>.Instance.SetTansparency();
                SharedHolder<Note>.Instance.IsModified=true;
                return;
            }
            if(SharedHolder<NoteControl>.Instance!=null){
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Index=4;
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Value="0.7";
                SharedHolder<NoteControl>.Instance.NoteInfo.Tansparency.Name="Tansparency_0.7";
                SharedHolder<NoteControl>.Instance.SetTansparency();
                SharedHolder<NoteControl>.Instance.isDirty=true;
            }
        }
		/// <summary>
		/// Adds no cleanup of its own and only forwards the disposing flag to PopupEx.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
 	}
}
