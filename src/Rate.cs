public class Rate {
  
  // Title of the rating window that movingGround shows after a good round.
  public static string rate = "Rate the game";
}
