/// <summary>Called whenever a secure connection is available or an exception has been thrown.</summary>
public delegate void SecureConnectionResultsCallback(object sender, SecureConnectionResults args);
