// How a character attacks (master data "Attack Type").
public enum AttackType
{
	Sword,
	Shot,
	Knuckle,
}
