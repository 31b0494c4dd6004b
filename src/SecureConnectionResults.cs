/*
 * Carries the outcome of a secure connection attempt: one constructor stores the SslStream, the
 * other stores the exception, and the other property stays null.
 */
using System;
using System.Net.Security;

public class SecureConnectionResults
{
    private SslStream secureStream;
    private Exception asyncException;

    internal SecureConnectionResults(SslStream sslStream)
    {
        this.secureStream = sslStream;
    }

    internal SecureConnectionResults(Exception exception)
    {
        this.asyncException = exception;
    }

    public Exception AsyncException { get { return this.asyncException; } }
    public SslStream SecureStream { get { return this.secureStream; } }
}
