/*
 * Declares handler signatures for failed-connection and failed-execution events.
 */
namespace TORSATRA.SqlDriver
{
	internal delegate void ConnectionFailedHandler(object sender, ConnectionFailedEventArgs e);


	internal delegate void ExecuteFailedHandler(object sender, ExecuteFailedEventArgs e);

}
