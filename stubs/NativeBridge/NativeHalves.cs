// Stands in for the native halves of the mixed-mode JNI and DDE DLLs (CJNIRenderer, CRenditor; not in the repo).
// Their exports live in the same assembly as CJNIRenderer and CRenditor and call those classes'
// internal members (InstallVelnorioDrawHost, get, destroy, the CDDETopic constructor). Here a host
// example (stubs/BridgeHost) does their part, so it is given the same access.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BridgeHost")]
