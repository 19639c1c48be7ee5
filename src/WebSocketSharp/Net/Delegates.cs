namespace WebSocketSharp.Net
{
  /// <summary>
  /// Represents the callback used to select an <see cref="AuthenticationSchemes"/>
  /// enum value for each request of the HTTP authentication.
  /// </summary>
  /// <remarks>
  /// The callback method must be static and not have any shared data to avoid the race
  /// condition if more than one request is being distributed.
  /// </remarks>
  /// <returns>
  /// An <see cref="AuthenticationSchemes"/> enum value that contains the scheme used to
  /// authenticate the client for the request.
  /// </returns>
  /// <param name="httpRequest">
  /// A <see cref="HttpListenerRequest"/> that contains the request to authenticate.
  /// </param>
  public delegate AuthenticationSchemes AuthenticationSchemeSelector (HttpListenerRequest httpRequest);

}
