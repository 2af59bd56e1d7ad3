// Called when a bonus item (BonusItem, GoldBonus) ends its animation.

public delegate void BonusItemDelegate(BonusItem item);
