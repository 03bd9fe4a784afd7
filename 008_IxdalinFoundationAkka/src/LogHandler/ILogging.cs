namespace Ixdalin.Foundation.Akka.LogHandler;

/// <summary>
/// Defines the basic methods to handle log
/// </summary>
public interface ILogging
{
    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="message">Message to log</param>
    void Info(string message);
    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    void Info(string msg, string message);
    /// <summary>
    /// Log a INFO message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    void Info(string msg, string behavior, string message);
    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="message">Message to log</param>
    void Debug(string message);
    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    void Debug(string msg, string message);
    /// <summary>
    /// Log a DEBUG message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    void Debug(string msg, string behavior, string message);
    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="message">Message to log</param>
    void Warning(string message);
    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    void Warning(string msg, string message);
    /// <summary>
    /// Log a WARNING message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    void Warning(string msg, string behavior, string message);
    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="message">Message to log</param>
    void Error(string message);
    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="message">Message to log</param>
    void Error(string msg, string message);
    /// <summary>
    /// Log a ERROR message
    /// </summary>
    /// <param name="msg">Message Key</param>
    /// <param name="behavior">Optional behavior information</param>
    /// <param name="message">Message to log</param>
    void Error(string msg, string behavior, string message);
}
