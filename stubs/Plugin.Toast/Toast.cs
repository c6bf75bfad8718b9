// Stand-in for Plugin.Toast: a toast is printed on a line of its own.
using System;

namespace Plugin.Toast
{
    public class ToastPopUp
    {
        public void ShowToastMessage(string message)
        {
            Console.WriteLine("toast: " + message);
        }
    }

    public static class CrossToastPopUp
    {
        public static ToastPopUp Current { get; } = new ToastPopUp();
    }
}
