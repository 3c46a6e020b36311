/// <summary>
/// Plain integer point; both coordinates start at 0.
/// </summary>
internal sealed class Point2 {
  private int x;
  private int y;

  public Point2() {
  }

  /*
   * Getters/setters follow...
   */
  
  public int
  GetX() {
    return this.x;
  }
  public void
  SetX(int x) {
    this.x = x;
  }
  public int
  GetY() {
    return this.y;
  }
  public void
  SetY(int y) {
    this.y = y;
  }
}
