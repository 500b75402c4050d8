namespace ProtocolService
{
  ///<summary>
  /// エラーハンドラ
  ///</summary>
  public delegate void ErrorHandler();
}
