/*
 * Tree node for a unit under an ancestor. The Unit setter stores a copy, so later edits to the
 * assigned object don't show here.
 */
namespace Shared.DB.DTO
{
  public class GTTreeViewUnitItemDto
  {
    private GTUnitDto _unit;

    public long AncestorId { get; set; }

    public long IntId { get; set; }

    public bool Locked { get; set; }

    public GTUnitDto Unit
    {
      get => this._unit;
      set => this._unit = new GTUnitDto(value);
    }
  }
}
