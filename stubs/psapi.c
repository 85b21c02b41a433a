/* 대역(stand-in): 이 기계에 없는 Windows psapi.dll 의 EmptyWorkingSet.
   Windows 메모리 관리자를 다시 만들지 않는다. 리눅스에는 다른 프로세스의
   작업 집합을 비우는 호출이 없으므로 성공만 알린다. */
int EmptyWorkingSet(void *process)
{
    return 1;
}
