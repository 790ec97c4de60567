/*
 * Compile stand-in for the Windows Script Host object library (IWshRuntimeLibrary), which no
 * package serves here. It holds only the members RunWhenStart calls, as plain interfaces. On
 * Windows the real Windows Script Host COM library takes its place (a COM reference to it instead
 * of this project), since RunWhenStart creates the shell object through COM.
 */
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }
}
