/*
 * Declares native recording functions bound through the __Internal import name, which refers to
 * code statically linked into the app, and public static wrappers. Each wrapper logs its own name.
 * PrepareRecordedContent returns false, and DisplayRecordedContent yields once and then ends.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

public class ReplayManager
{
    [DllImport ("__Internal")]
    static private extern bool isSupportRecord ();
    [DllImport ("__Internal")]
    static private extern bool isRecording ();
    [DllImport ("__Internal")]
    static private extern void startRecording ();
    [DllImport ("__Internal")]
    static private extern void stopRecording ();
    [DllImport ("__Internal")]
    static private extern void discardRecording ();
    [DllImport ("__Internal")]
    static private extern bool isContentReadyToDisplay ();
    [DllImport ("__Internal")]
    static private extern void displayRecordingContent ();

	public static void StartRecordingContent()
	{
        Debug.Log("StartRecordingContent");
	}

	public static bool PrepareRecordedContent()
	{
        Debug.Log("PrepareRecordedContent");
        return false;
	}

	public static IEnumerator DisplayRecordedContent()
	{
        Debug.Log("DisplayRecordedContent");

        // Yields a single 0, so a caller running this as a coroutine resumes after one step.
        yield return 0;
	}

	public static void DiscardRecordedContent()
	{
        Debug.Log("DiscardRecordedContent");
	}
}
