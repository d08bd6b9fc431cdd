/// <summary>
/// What stands on a cell. Renderers of the types above Normal are indexed by value minus 2, and
/// Bush1..Bush4 step down by one per hit, so the order is fixed.
/// </summary>
public enum BlockType { None, Normal, Stone, Wood, Bush1, Bush2, Bush3, Bush4 }

/// <summary>
/// Element on a block; renderers are indexed by value minus 1.
/// </summary>
public enum CellType1 { None, Fruit, Bomb, Reverse, TimeBomb }

public enum CellType2 { None, Vine }

/// <summary>
/// Leaves over a block; Leave4 loses one layer per hit down to Leave1.
/// </summary>
public enum CellType3 { None, Leave1, Leave2, Leave3, Leave4 }

/// <summary>
/// The cell kind of older map files, turned into the fields above by MapEditor.CellDataUpgrade.
/// </summary>
public enum CellType { Normal, Reverse, Bomb, Stop }
