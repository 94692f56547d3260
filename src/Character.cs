public enum Character
{
    FireBoy,
    WaterGirl
}
