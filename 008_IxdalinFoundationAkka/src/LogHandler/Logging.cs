using Akka.Event;

namespace Ixdalin.Foundation.Akka.LogHandler;

/// <summary>
/// Logging layer implementation
/// </summary>
public class Logging : ILogging
{
    /// <summary>
    /// Akka provided logging adapter
    /// </summary>
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Name of the actor
    /// </summary>
    private readonly string _actor;
    /// <summary>
    /// Instantiate a logger based on an actor
    /// </summary>
    /// <param name="actor">Name of the actor</param>
    /// <param name="log">Akka provided logging adapter</param>
    public Logging (string actor, ILoggingAdapter log)
    {
        // The actor name is stored as given and prefixed to every line. A null name interpolates
        // as empty text.
        _actor = actor;
        _log = log;
    }

    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="message">Message to log</param>
    public void Info (string message)
    {
        // The severity is written into the text as well as being the adapter level, so it stays
        // visible in the string itself. Example: actor "worker" and "ok" give "INFO - worker =>
        // ok".
        _log.Info ($"INFO - {_actor} => {message}");
    }

    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    public void Info(string msg, string message)
    {
        // Keyed lines put ":" after the actor and "received =>" before the text, while unkeyed
        // ones use "=>" directly. Every severity follows the same three shapes.
        _log.Info($"INFO - {_actor}: {msg} received => {message}");
    }

    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    public void Info(string msg, string behavior, string message)
    {
        // A null behaviour interpolates as empty text, leaving "()" in the line. Example:
        // "worker", "Start", "Idle" and "ok" give "INFO - worker (Idle): Start received => ok".
        _log.Info($"INFO - {_actor} ({behavior}): {msg} received => {message}");
    }

    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="message">Message to log</param>
    public void Debug (string message)
    {
        // The text is interpolated before the adapter is called, so it is built even when DEBUG
        // output is filtered out.
        _log.Debug ($"DEBUG - {_actor} => {message}");
    }

    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    public void Debug (string msg, string message)
    {
        _log.Debug ($"DEBUG - {_actor}: {msg} received => {message}");
    }

    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    public void Debug(string msg, string behavior, string message)
    {
        _log.Debug($"DEBUG - {_actor} ({behavior}): {msg} received => {message}");
    }

    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="message">Message to log</param>
    public void Warning (string message)
    {
        _log.Warning ($"WARNING - {_actor} => {message}");
    }

    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    public void Warning(string msg, string message)
    {
        _log.Warning($"WARNING - {_actor}: {msg} received => {message}");
    }

    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    public void Warning(string msg, string behavior, string message)
    {
        _log.Warning($"WARNING - {_actor} ({behavior}): {msg} received => {message}");
    }

    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="message">Message to log</param>
    public void Error (string message)
    {
        _log.Error ($"ERROR - {_actor} => {message}");
    }

    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    public void Error(string msg, string message)
    {
        _log.Error($"ERROR - {_actor}: {msg} received => {message}");
    }

    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    public void Error(string msg, string behavior, string message)
    {
        _log.Error($"ERROR - {_actor} ({behavior}): {msg} received => {message}");
    }
}
