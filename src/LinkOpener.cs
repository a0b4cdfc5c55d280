/*
 * Passes a link to the operating system shell so its default handler opens it.
 */
using System.Diagnostics;
using UnityEngine;

public class LinkOpener : MonoBehaviour
{
    public static void OpenLink(string link)
    {
        Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
    }
}
