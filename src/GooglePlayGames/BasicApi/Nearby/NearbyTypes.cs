/*
 * Listener interfaces for found and lost endpoints and for their messages and disconnects, plus a
 * three-value initialization result.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
	public interface IDiscoveryListener
	{
		void OnEndpointFound(EndpointDetails discoveredEndpoint);

		void OnEndpointLost(string lostEndpointId);
	}

	public interface IMessageListener
	{
		void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

		void OnRemoteEndpointDisconnected(string remoteEndpointId);
	}

	public enum InitializationStatus
	{
		/// <summary>
		/// Success is 0, so default(InitializationStatus) reads as Success.
		/// </summary>
		Success,
		VersionUpdateRequired,
		InternalError
	}
}
