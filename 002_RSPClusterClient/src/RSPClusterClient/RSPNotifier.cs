/*
 * Callback contract through which finished runs report back and may cancel.
 */
namespace RSPClusterClient
{
    public interface RSPNotifier
    {
        int ClusterProgress(int OptSimIndex, int OptSimStatus);
    }
}
