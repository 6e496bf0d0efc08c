namespace Selvedex.Bebop.Execution
{
    /// <summary>
    /// None is 0, so an unset result is distinguishable from Pending.
    /// </summary>
    internal enum ECRProcessingResult
    {
        None = 0,
        Pending,        // 진행 중, 건들 필요 없음
        TimedOut,       // 타임아웃, 폐기
        Done,           // 작업 완료 신호가 이미 옴
    }
}
